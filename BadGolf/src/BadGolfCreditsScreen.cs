using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ATSGameLibrary;


namespace BadGolf
{
    /// <summary>
    /// The credits screen shows the credits image until a menu select or cancel
    /// returns to the main menu.
    /// </summary>
    public class BadGolfCreditsScreen : GameScreenBase
    {
        #region ObjectsToDisplay

        Texture2D Background;

        #endregion

        #region Constructors and Properties
        

        /// <summary>
        /// Constructs the credits screen.
        /// </summary>
        public BadGolfCreditsScreen()
        {

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.75);
            TransitionOffTime = TimeSpan.FromSeconds(0.50);
        }


        #endregion

        #region Loading and Unloading Content
        public override void LoadContent()
        {
            base.LoadContent();

            // Loads through the base class content manager, which base.LoadContent is called first
            // to prepare.
            Background = this.ContentManager.Load<Texture2D>(@"Images\Credits");

        }



        #endregion
        
        #region Input



        /// <summary>
        /// Responds to user input, returning to the main menu on select or cancel.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // prepare the player index -- this will be passed by the InputState along with an indication of the
            // "button" pressed or mouse click or keyboard key. xna doesn't track the notion of player indexes for
            // keyboard or mouse, but there is nothing to stop it!
            PlayerIndex index;

            // Find out if ANYBODY selected or cancelled!
            if (input.IsMenuSelect(null, out index))
            {
                // Select and cancel do the same thing: they replace the current screens with the
                // main menu backdrop and the main menu for the player who controls the screen.
                // Input from any pad or key is accepted.
                BadGolfLoadingScreen.Load(ScreenManager, false,
                    new BackgroundScreen(@"Images\MainMenuBack"),
                    new BadGolfMainMenuScreen(this.ScreenManager.ControllingPlayer)
                );
            }
            else if (input.IsMenuCancel(null, out index))
            {
                BadGolfLoadingScreen.Load(ScreenManager, false,
                    new BackgroundScreen(@"Images\MainMenuBack"),
                    new BadGolfMainMenuScreen(this.ScreenManager.ControllingPlayer)
                );
            }

        }
        #endregion
        #region Update and Draw


        /// <summary>
        /// Draws the credits image.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // clear to black.
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // Draw our background image
            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.Draw(Background, Vector2.Zero, Color.White);
             ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
