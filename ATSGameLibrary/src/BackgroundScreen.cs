using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ATSGameLibrary
{
    /// <summary>
    /// A full-screen picture that stays beneath the menus: other screens never cover it.
    /// </summary>
    public class BackgroundScreen : GameScreenBase
    {
        string textureName;
        Texture2D backgroundTexture;

        public BackgroundScreen(string textureName)
        {
            this.textureName = textureName;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            backgroundTexture = ContentManager.Load<Texture2D>(textureName);
        }

        /// <summary>
        /// Passes false for coveredByOtherScreen, so the menus on top do not send it off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height),
                             Color.White * TransitionAlpha);
            spriteBatch.End();
        }
    }
}
