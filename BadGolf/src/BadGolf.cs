using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using ATSGameLibrary;
using EasyStorage;

namespace BadGolf
{
    /// <summary>
    /// The game: a 1280x720 back buffer, the screen manager with its save device, and the timers,
    /// starting on the splash screens.
    /// </summary>
    public class BadGolf : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public BadGolf()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            screenManager = new ScreenManager(this);
            screenManager.StorageDevice = new FolderSaveDevice();
            Components.Add(screenManager);

            screenManager.AddScreen(new BadGolfSplashScreens());
        }

        /// <summary>
        /// The play screen saves records only when this is false.
        /// </summary>
        public bool IsTrialMode
        {
            get { return Guide.IsTrialMode; }
        }

        protected override void Update(GameTime gameTime)
        {
            TimerManager.Instance.Update(gameTime);
            base.Update(gameTime);
        }
    }
}
