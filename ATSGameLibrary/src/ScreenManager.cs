using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EasyStorage;

namespace ATSGameLibrary
{
    /// <summary>
    /// Keeps the stack of screens: updates them top to bottom, gives input to the top screen
    /// only, and draws every screen that is not hidden, bottom first.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        List<GameScreenBase> screens = new List<GameScreenBase>();
        List<GameScreenBase> screensToUpdate = new List<GameScreenBase>();
        InputState input = new InputState();
        Texture2D blankTexture;
        bool isContentLoaded;

        #endregion

        #region Properties

        public SpriteBatch SpriteBatch { get; private set; }

        public SpriteFont GameFont { get; private set; }

        public SpriteFont MenuFont { get; private set; }

        public ContentManager ContentManager
        {
            get { return Game.Content; }
        }

        public PlayerIndex ControllingPlayer { get; set; }

        public IAsyncSaveDevice StorageDevice { get; set; }

        public Vector2 ScreenMidPoint
        {
            get
            {
                Viewport viewport = GraphicsDevice.Viewport;
                return new Vector2(viewport.Width / 2f, viewport.Height / 2f);
            }
        }

        #endregion

        public ScreenManager(Game game)
            : base(game)
        {
            ControllingPlayer = PlayerIndex.One;
        }

        #region Content

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            GameFont = Game.Content.Load<SpriteFont>(@"Fonts\GameFont");
            MenuFont = Game.Content.Load<SpriteFont>(@"Fonts\MenuFont");
            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData(new Color[] { Color.White });
            isContentLoaded = true;

            foreach (GameScreenBase screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            foreach (GameScreenBase screen in screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates each screen from the top down. The first screen that is on or coming on takes
        /// the input and the focus; a screen that is not a popup covers everything beneath it.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            input.Update();

            // A copy, since screens add and remove screens while they update.
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                GameScreenBase screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }
                    if (!screen.IsPopup)
                    {
                        coveredByOtherScreen = true;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreenBase screen in screens)
            {
                if (screen.ScreenState != ScreenState.Hidden)
                {
                    screen.Draw(gameTime);
                }
            }
        }

        #endregion

        #region Screens

        /// <summary>
        /// Puts a screen on top; its content loads now, or with the manager's if that is not
        /// loaded yet.
        /// </summary>
        public void AddScreen(GameScreenBase screen)
        {
            screen.ScreenManager = this;
            screen.IsExiting = false;
            if (isContentLoaded)
            {
                screen.LoadContent();
            }
            screens.Add(screen);
        }

        /// <summary>
        /// Takes a screen off at once, without a transition; ExitScreen is the gradual way.
        /// </summary>
        public void RemoveScreen(GameScreenBase screen)
        {
            if (isContentLoaded)
            {
                screen.UnloadContent();
            }
            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        public GameScreenBase[] GetScreens()
        {
            return screens.ToArray();
        }

        #endregion

        /// <summary>
        /// Darkens the whole viewport by alpha (0 leaves it, 1 makes it black); popups use it to
        /// dim what lies beneath them.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            SpriteBatch.Begin();
            SpriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.Black * alpha);
            SpriteBatch.End();
        }
    }
}
