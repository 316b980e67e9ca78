using System;
using ATSGameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BadGolf
{
    /// <summary>
    /// Placeholder screen that sits alone on the stack while the previous screens finish exiting,
    /// then swaps in the screens it was given.
    /// </summary>
    class BadGolfLoadingScreen : GameScreenBase
    {
        private bool loadingIsSlow, otherScreensAreGone;

        GameScreenBase[] screensToLoad;

        private BadGolfLoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                                  GameScreenBase[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Every current screen is told to exit before the loading screen is added, so the loading
        /// screen itself is not among those exiting.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, params GameScreenBase [] screensToLoad)
        {

            // Tell all the current screens to transition off.
            foreach (GameScreenBase screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            BadGolfLoadingScreen loadingScreen = new BadGolfLoadingScreen(screenManager,
                                                                              loadingIsSlow,
                                                                              screensToLoad);

            screenManager.AddScreen(loadingScreen);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Set in Draw once this is the only screen left, so the swap happens at most one frame
            // after the old screens are gone.
            if (otherScreensAreGone)
            {
                // Removed before the new screens are added so it is not left on the stack behind
                // them.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreenBase screen in screensToLoad)
                {
                    // Null entries in the params array are skipped, so callers may pass optional
                    // screens as null.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen);
                    }
                }
                // Once the load has finished, we use ResetElapsedTime to tell
                // the  game timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the other screens have exited.
            // At this point the new screens can be loaded underneath a UI that
            // is obviously transitioning.
            if (ScreenState == ScreenState.Active &&
                ScreenManager.GetScreens().Length == 1)
            {
                // Checked in Draw rather than Update so the old screens have drawn their last
                // transition frame before the swap.
                otherScreensAreGone = true;
            }

            // If we have a loading screen running slowly, let it draw a 
            // loading message.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.GameFont;

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

                Vector2 textSize = font.MeasureString("Loading...");
                Vector2 textPosition = (viewportSize - textSize) / 2;
                // Fades the text with the screen's own transition alpha.
                Color color = Color.White * TransitionAlpha;

                spriteBatch.Begin();
                spriteBatch.DrawString(font, "Loading...", textPosition, color);
                spriteBatch.End();
            }
        }


    }
}
