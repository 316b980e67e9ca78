/*
 * A popup menu over a paused course, opened for the player index that is passed on to the base
 * menu. The constructor hooks each entry's Selected event to its handler before adding the
 * entries. Quit gives the loading screen a main-menu background and a main menu for the screen
 * manager's controlling player.
 */
using System;

using Microsoft.Xna.Framework;

using ATSGameLibrary;

namespace BadGolf
{
    /// <summary>
    /// Menu over the paused course: Resume closes it, Quit goes back to the main menu.
    /// </summary>
    class BadGolfPauseScreen : MenuScreen
    {
        public BadGolfPauseScreen(PlayerIndex player)
            : base("Paused", player)
        {
            IsPopup = true;

            MenuEntry resumeMenuEntry = new MenuEntry("Resume");
            MenuEntry quitMenuEntry = new MenuEntry("Quit");

            resumeMenuEntry.Selected += resumeMenuEntry_Selected;
            quitMenuEntry.Selected += quitMenuEntry_Selected;

            MenuEntries.Add(resumeMenuEntry);
            MenuEntries.Add(quitMenuEntry);
        }

        void resumeMenuEntry_Selected(object sender, EventArgs e)
        {
            ExitScreen();
        }

        void quitMenuEntry_Selected(object sender, EventArgs e)
        {
            BadGolfLoadingScreen.Load(ScreenManager, false,
                new BackgroundScreen(@"Images\MainMenuBack"),
                new BadGolfMainMenuScreen(ScreenManager.ControllingPlayer));
        }

        public override void Draw(GameTime gameTime)
        {
            // Darkens the course behind the menu.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2.0f / 3.0f);

            // The entries are drawn after the fade, so they sit on top of the darkened course.
            base.Draw(gameTime);
        }
    }
}
