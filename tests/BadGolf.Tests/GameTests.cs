/*
 * Tests the start sequence, main menu, lobby and saved records against a real game whose storage
 * is a fresh folder. xUnit makes a new instance for each test, so Start builds a new game whose
 * ScreenManager saves in this instance's folder, and Dispose then disposes the game and deletes
 * the folder. Screen changes are awaited by stepping the shared TimerManager and the manager
 * directly in 100 ms frames, and what a screen draws is checked by its middle pixel, rendered off
 * screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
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
    /// The start, main menu, lobby and saved records in the real game, saving in a fresh folder.
    /// </summary>
    [Collection("TimerManager")]
    public class GameTests : IDisposable
    {
        /// <summary>
        /// The GUID name gives each test instance its own folder, so no test reads another's saves.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        BadGolfGame game;
        ScreenManager manager;

        public void Dispose()
        {
            // game stays null in tests that never call Start.
            if (game != null)
            {
                game.Dispose();
            }
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        class MenuProbe : BadGolfMainMenuScreen
        {
            public MenuProbe()
                : base(PlayerIndex.One)
            {
            }

            /// <summary>
            /// The entries' texts in menu order, read from the protected MenuEntries list.
            /// </summary>
            public string[] Texts
            {
                get { return MenuEntries.Select(e => e.Text).ToArray(); }
            }
        }

        void Start()
        {
            game = new BadGolfGame();
            manager = game.Components.OfType<ScreenManager>().First();
            // The storage device is set before the first frame, so anything the game loads at
            // start comes from this folder.
            manager.StorageDevice = new FolderSaveDevice(folder);
            game.RunOneFrame();
        }

        GameScreenBase Top()
        {
            return manager.GetScreens().Last();
        }

        void StepUntil(Func<bool> done)
        {
            // At most 100 steps of 100 ms, about 10 s of timer time; timers go first so a
            // transition they start is seen by the same update and draw.
            for (int i = 0; i < 100 && !done(); i++)
            {
                TimerManager.Instance.Update(Frame(100));
                manager.Update(Frame(100));
                manager.Draw(Frame(100));
            }
            Assert.True(done());
        }

        // The middle pixel of a texture, or of what a screen draws.
        static Color Middle(Texture2D texture)
        {
            Color[] pixel = new Color[1];
            // The 1×1 rectangle at (640, 360) is the middle of a 1280×720 image; a smaller texture
            // would not hold it.
            texture.GetData(0, new Rectangle(640, 360, 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        Color Shown(GameScreenBase screen)
        {
            RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720);
            game.GraphicsDevice.SetRenderTarget(target);
            screen.Draw(new GameTime());
            // Setting the target back to null ends drawing into it before its pixel is read.
            game.GraphicsDevice.SetRenderTarget(null);
            return Middle(target);
        }

        /// <summary>
        /// The lobby hands its players on only to private fields, so this reads its own.
        /// </summary>
        static Player Joined(BadGolfControllerSelectionScreen lobby, PlayerIndex index)
        {
            // If the field is renamed or no longer a List of Player, this throws instead of
            // returning a player; Find gives null for a slot nobody has joined.
            List<Player> players = (List<Player>)typeof(BadGolfControllerSelectionScreen)
                .GetField("PlayerList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lobby);
            return players.Find(p => p.PlayerIndex == index);
        }

        BadGolfControllerSelectionScreen Lobby()
        {
            Start();
            // Courses are loaded before the lobby is made, with player One as its controlling
            // player.
            CourseData.LoadCourses(manager);
            BadGolfControllerSelectionScreen lobby = new BadGolfControllerSelectionScreen(PlayerIndex.One);
            manager.AddScreen(lobby);
            return lobby;
        }

        static AllHighScoresDescription SavedScores(params string[] courseNames)
        {
            // Every named course gets the same record: 5 strokes by Guest and 42.5 s by Guest 2.
            return new AllHighScoresDescription { AllHighScores = courseNames.Select(name => new CourseHighScoreDescription {
                CourseName = name, LowestScore = 5, LowestScorePlayer = "Guest", FastestTime = 42.5f, FastestTimePlayer = "Guest 2" }).ToList() };
        }

        [Fact]
        public void StartShowsBlackDuringThePauseThenFadesThroughTheLogosToTheTitle()
        {
            Start();
            GameScreenBase splash = Assert.IsType<BadGolfSplashScreens>(manager.GetScreens().Single());
            // The first frame and 0.8 s more are within the 1 s pause.
            TimerManager.Instance.Update(Frame(800));
            // Within the pause the splash draws only black.
            Assert.Equal(Color.Black, Shown(splash));

            // Real frames, timers 100 ms further each: the pause, then 3 fade-ins, 2 holds, 2 fade-outs.
            for (int i = 0; i < 45; i++)
            {
                game.RunOneFrame();
                TimerManager.Instance.Update(Frame(100));
            }
            // 45 rounds give the timers 4.5 s beyond the frames' own time, enough for every step,
            // so the title image is what the splash shows in the middle.
            Assert.Equal(Middle(game.Content.Load<Texture2D>(@"Images\TitleScreen")), Shown(splash));
        }

        [Fact]
        public void TrialMenuListsPlayBuyCreditsExitAndBuyWithNobodySignedInAsksForSignIn()
        {
            MenuProbe menu = new MenuProbe();
            Assert.Equal(new string[] { "Play", "Buy Game", "Credits", "Exit" }, menu.Texts);

            // The menu is given a manager with no game; the sign-in count is read first because
            // Guide keeps it for every test.
            new ScreenManager(null).AddScreen(menu);
            int requests = Guide.SignInRequests;
            menu.HandleInput(Press(Keys.Down));
            // Down moves from Play to Buy Game; with nobody signed in, choosing it makes exactly
            // one sign-in request.
            menu.HandleInput(Press(Keys.Enter));
            Assert.Equal(requests + 1, Guide.SignInRequests);
        }

        [Fact]
        public void CreditsReturnToTheMainMenuOnSelectOrCancelAndExitEndsTheGame()
        {
            Start();
            int exiting = 0;
            game.Exiting += (sender, e) => exiting++;
            manager.AddScreen(new BadGolfMainMenuScreen(PlayerIndex.One));
            foreach (Keys key in new Keys[] { Keys.Enter, Keys.Escape })
            {
                GameScreenBase menu = Top();
                // Down twice from Play reaches Credits; both select and cancel must lead back to
                // just the background and the main menu.
                menu.HandleInput(Press(Keys.Down));
                menu.HandleInput(Press(Keys.Down));
                menu.HandleInput(Press(Keys.Enter));
                StepUntil(() => Top() is BadGolfCreditsScreen);

                Top().HandleInput(Press(key));
                StepUntil(() => manager.GetScreens().Length == 2 &&
                    manager.GetScreens()[0] is BackgroundScreen && Top() is BadGolfMainMenuScreen);
            }

            // Up from the first entry wraps to the last, Exit.
            Top().HandleInput(Press(Keys.Up));
            Top().HandleInput(Press(Keys.Enter));
            // Exit takes effect through the game, so one frame runs before the Exiting count is
            // checked.
            game.RunOneFrame();
            Assert.Equal(1, exiting);
        }

        [Fact]
        public void LobbyJoinsAndLeavesWithAOrTheNumberKeys()
        {
            BadGolfControllerSelectionScreen lobby = Lobby();
            // A on controller Two toggles Two's slot: the first press joins, the second leaves.
            lobby.HandleInput(Press(PlayerIndex.Two, Buttons.A));
            Assert.NotNull(Joined(lobby, PlayerIndex.Two));
            lobby.HandleInput(Press(PlayerIndex.Two, Buttons.A));
            Assert.Null(Joined(lobby, PlayerIndex.Two));

            // One starts joined; each key toggles its own slot.
            Keys[] keys = { Keys.D1, Keys.D2, Keys.D3, Keys.D4 };
            for (int i = 0; i < 4; i++)
            {
                lobby.HandleInput(Press(keys[i]));
                // For i = 0 the first D1 press removes One, who started joined, and the second
                // brings One back; for the other keys it is the reverse.
                Assert.Equal(i != 0, Joined(lobby, (PlayerIndex)i) != null);
                lobby.HandleInput(Press(keys[i]));
                Assert.Equal(i == 0, Joined(lobby, (PlayerIndex)i) != null);
            }
        }

        [Fact]
        public void LobbyColoursSkipThoseOtherJoinedPlayersHold()
        {
            BadGolfControllerSelectionScreen lobby = Lobby();
            // The ring: DarkOrange, Red, Indigo, Green, PaleGreen, DeepPink, SteelBlue,
            // LightGray, Yellow. One starts Red, Two Green, Three Indigo.
            lobby.HandleInput(Press(PlayerIndex.Three, Buttons.A));
            lobby.HandleInput(Press(PlayerIndex.One, Buttons.DPadLeft));
            // Left steps forward through the ring from Red, skips Indigo, which Three holds, and
            // lands on Green.
            Assert.Equal(Color.Green, Joined(lobby, PlayerIndex.One).PlayerColor);
            // Two joins on Green, which One holds, and steps on.
            lobby.HandleInput(Press(PlayerIndex.Two, Buttons.A));
            Assert.Equal(Color.PaleGreen, Joined(lobby, PlayerIndex.Two).PlayerColor);
            // Right steps backward from Green, skips Indigo again, and returns One to Red.
            lobby.HandleInput(Press(PlayerIndex.One, Buttons.DPadRight));
            Assert.Equal(Color.Red, Joined(lobby, PlayerIndex.One).PlayerColor);
        }

        [Fact]
        public void LobbyGoesOnOnlyWithAPlayerAndBacksOutOnControllingBOrEscape()
        {
            BadGolfControllerSelectionScreen lobby = Lobby();
            lobby.HandleInput(Press(Keys.D1));
            lobby.HandleInput(Press(PlayerIndex.One, Buttons.Start));
            lobby.HandleInput(Press(Keys.Space));
            // With One removed nobody is joined, so neither Start nor Space opens course
            // selection.
            Assert.Same(lobby, Top());

            lobby.HandleInput(Press(PlayerIndex.Four, Buttons.A));
            foreach (InputState go in new InputState[] { Press(PlayerIndex.Four, Buttons.Start), Press(Keys.Space) })
            {
                lobby.HandleInput(go);
                Assert.IsType<BadGolfCourseSelectionScreen>(Top());
                // Each way in opens the course selection; removing it returns the lobby to the top
                // for the next try.
                manager.RemoveScreen(Top());
            }

            lobby.HandleInput(Press(PlayerIndex.Four, Buttons.B));
            // B from player Four does nothing, since only the controlling player, One, backs out,
            // even after One has left.
            Assert.False(lobby.IsExiting);
            lobby.HandleInput(Press(PlayerIndex.One, Buttons.B));
            Assert.True(lobby.IsExiting);
            lobby = new BadGolfControllerSelectionScreen(PlayerIndex.One);
            manager.AddScreen(lobby);
            lobby.HandleInput(Press(Keys.Escape));
            Assert.True(lobby.IsExiting);
        }

        [Fact]
        public void SavedRecordsUnlockTheirCourseAndTheNextAndComeBackInAFreshGame()
        {
            Start();
            // Castles and Towers, the last course, unlocks no further course.
            CourseData.HighScores = SavedScores("Ice Planet", "Castles and Towers");
            // The records go to this test's folder; HighScores is then cleared so LoadCourses must
            // read them back.
            CourseData.SaveHighScores(manager.StorageDevice);
            // As at a new start; Castles and Towers is locked in this game's fresh content.
            CourseData.HighScores = null;
            CourseData.LoadCourses(manager);

            CourseDescription ice = CourseData.GetCourseByName("Ice Planet");
            // The last course is unlocked by its own record, and Ice Planet's record comes back
            // field by field.
            Assert.True(CourseData.GetCourseByName("Castles and Towers").Unlocked);
            Assert.Equal(5, ice.LowestScore);
            Assert.Equal("Guest", ice.LowestScorePlayer);
            Assert.Equal(42.5f, ice.FastestTime);
            Assert.Equal("Guest 2", ice.FastestTimePlayer);
            Assert.Equal(2, CourseData.HighScores.AllHighScores.Count);
            Assert.Equal(5, CourseData.GetCourseByName("Castles and Towers").LowestScore);
        }

        [Fact]
        public void AnUnreadableSaveOrASavedCourseTheGameLacksLeavesNoSavedScores()
        {
            Start();
            // A one-byte unlocks.sav cannot be read as saved scores, so loading ends with an empty
            // record list.
            manager.StorageDevice.Save("BadGolf", "unlocks.sav", stream => stream.WriteByte(1));
            CourseData.HighScores = SavedScores("Ice Planet");
            CourseData.LoadHighScores(manager.StorageDevice);
            Assert.Empty(CourseData.HighScores.AllHighScores);

            CourseData.HighScores = SavedScores("No Such Course");
            CourseData.SaveHighScores(manager.StorageDevice);
            CourseData.LoadCourses(manager);
            // A saved course the content lacks leaves the loaded record list empty as well.
            Assert.Empty(CourseData.HighScores.AllHighScores);
        }
    }
}
