/*
 * Runs the real game frame by frame and hands the topmost screen input states built by GameDriver,
 * checking which screen each press leads to. Screen changes finish over several frames of
 * transition, so StepUntil runs frames until the expected screen is on top. Guide.IsTrialMode,
 * TimerManager.Instance and CourseData.HighScores are static and shared with GameTests, so both
 * classes sit in one xUnit collection and never run in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ATSGameLibrary;
using BadGolfData;
using EasyStorage;
using Xunit;
using BadGolfGame = BadGolf.BadGolf;
using static BadGolf.Tests.GameDriver;

namespace BadGolf.Tests
{
    /// <summary>
    /// The joins between the game's screens, driven through the real game and screen manager with
    /// input states the tests set. In the TimerManager collection because the game runs the
    /// shared timers.
    /// </summary>
    [Collection("TimerManager")]
    public class FlowTests
    {
        /// <summary>
        /// Exists only to read the protected MenuEntries list from outside the menu.
        /// </summary>
        class MainMenuProbe : BadGolfMainMenuScreen
        {
            public MainMenuProbe()
                : base(PlayerIndex.One)
            {
            }

            public int EntryCount
            {
                get { return MenuEntries.Count; }
            }
        }

        /// <summary>
        /// First throws if the game has no ScreenManager component, so the failure shows up here.
        /// </summary>
        static ScreenManager Manager(BadGolfGame game)
        {
            return game.Components.OfType<ScreenManager>().First();
        }

        /// <summary>
        /// The last screen in the manager's list is taken as the one on top, the one each test
        /// sends input to.
        /// </summary>
        static GameScreenBase Top(ScreenManager manager)
        {
            return manager.GetScreens().Last();
        }

        [Fact]
        public void TitleSelectOpensTheMainMenuForThatPlayerAndMenuCancelReturnsToTheTitle()
        {
            using (BadGolfGame game = new BadGolfGame())
            {
                ScreenManager manager = Manager(game);
                game.RunOneFrame();

                // A on controller Two at the title makes Two the controlling player at once,
                // before any frame runs.
                Top(manager).HandleInput(Press(PlayerIndex.Two, Buttons.A));
                Assert.Equal(PlayerIndex.Two, manager.ControllingPlayer);
                // The menu arrives after a transition, so up to 300 frames run until it is on top,
                // with its background screen at the bottom.
                StepUntil(game, () => Top(manager) is BadGolfMainMenuScreen, 300);
                Assert.IsType<BackgroundScreen>(manager.GetScreens()[0]);

                // The menu listens to its own player only.
                Top(manager).HandleInput(Press(PlayerIndex.One, Buttons.B));
                Assert.IsType<BadGolfMainMenuScreen>(Top(manager));
                // B from the controlling player, Two, closes the menu and leaves the title on top
                // again.
                Top(manager).HandleInput(Press(PlayerIndex.Two, Buttons.B));
                Assert.IsType<BadGolfSplashScreens>(Top(manager));
            }
        }

        [Fact]
        public void TrialCheckRebuildsTheMenuWithoutBuyOnceTheGameIsBought()
        {
            Guide.IsTrialMode = true;
            MainMenuProbe menu = new MainMenuProbe();
            Assert.Equal(4, menu.EntryCount);
            try
            {
                Guide.IsTrialMode = false;
                // A one-second update of the shared timers is what lets the menu see the bought
                // game and rebuild with one entry fewer.
                TimerManager.Instance.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
                Assert.Equal(3, menu.EntryCount);
            }
            finally
            {
                // Guide is static, so the flag is restored even when an assertion fails.
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void CourseSelectionWrapsRefusesALockedCourseStartsAnUnlockedOneAndCancelsToTheLobby()
        {
            using (BadGolfGame game = new BadGolfGame())
            {
                ScreenManager manager = Manager(game);
                game.RunOneFrame();
                // No saved scores, so only the content's first course is unlocked.
                CourseData.HighScores = null;
                // The GUID-named folder under the temp path starts empty, so together with the
                // null HighScores no saved scores are found.
                manager.StorageDevice = new FolderSaveDevice(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
                CourseData.LoadCourses(manager);
                BadGolfControllerSelectionScreen lobby = new BadGolfControllerSelectionScreen(PlayerIndex.One);
                manager.AddScreen(lobby);

                lobby.HandleInput(Press(Keys.Space));
                Top(manager).HandleInput(Press(Keys.Escape));
                StepUntil(game, () => Top(manager) == lobby, 300);

                lobby.HandleInput(Press(Keys.Space));
                GameScreenBase selection = Top(manager);
                // Left from the first course wraps to the last one, which is locked.
                selection.HandleInput(Press(Keys.Left));
                // Enter on the locked course does nothing: after a frame the same selection screen
                // is still on top.
                selection.HandleInput(Press(Keys.Enter));
                game.RunOneFrame();
                Assert.Same(selection, Top(manager));

                // Right wraps from the last course back to the first, unlocked one; starting play
                // leaves the gameplay screen as the only screen.
                selection.HandleInput(Press(Keys.Right));
                selection.HandleInput(Press(Keys.Enter));
                StepUntil(game, () => Top(manager) is BadGolfGamePlayScreen, 300);
                Assert.Single(manager.GetScreens());
            }
        }

        [Fact]
        public void ScorecardRaisesAcceptedOnSelectAndCancelledOnCancelThenExits()
        {
            ScreenManager manager = new ScreenManager(null);
            foreach (Keys key in new Keys[] { Keys.Enter, Keys.Escape })
            {
                string raised = "";
                BadGolfCourseResultsScreen results = new BadGolfCourseResultsScreen(new CourseDescription(), new List<Player>());
                results.Accepted += (sender, e) => raised += "Accepted";
                results.Cancelled += (sender, e) => raised += "Cancelled";
                manager.AddScreen(results);

                // raised gathers every event fired, so it fails if both fire or the wrong one
                // does; the screen is exiting on the same input, with no frame run.
                results.HandleInput(Press(key));
                Assert.Equal(key == Keys.Enter ? "Accepted" : "Cancelled", raised);
                Assert.True(results.IsExiting);
            }
        }

        [Fact]
        public void PauseResumeClosesThePauseAndQuitReturnsToTheMainMenu()
        {
            using (BadGolfGame game = new BadGolfGame())
            {
                ScreenManager manager = Manager(game);
                game.RunOneFrame();
                BadGolfPauseScreen pause = new BadGolfPauseScreen(PlayerIndex.One);
                manager.AddScreen(pause);
                pause.HandleInput(Press(Keys.Enter));
                Assert.DoesNotContain(pause, manager.GetScreens());

                pause = new BadGolfPauseScreen(PlayerIndex.One);
                manager.AddScreen(pause);
                // Down then Enter picks the second entry, which ends on the main menu with the
                // background under it.
                pause.HandleInput(Press(Keys.Down));
                pause.HandleInput(Press(Keys.Enter));
                StepUntil(game, () => Top(manager) is BadGolfMainMenuScreen, 300);
                Assert.IsType<BackgroundScreen>(manager.GetScreens()[0]);
            }
        }
    }
}
