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
    /// Holes played in the real game, on the real content. Hole 1 of Ice Planet: ground at y -11.11,
    /// tee at (-21.67, -10.85), sand from x -10.83 to -6.67, water over a basin from -0.83 to 6.67,
    /// green from 15 to 22.5 with the cup at (20, -10.83).
    /// </summary>
    [Collection("TimerManager")]
    public class PlayTests
    {
        string folder = Path.Combine(Path.GetTempPath(), "PlayTests" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs frames until the game's clock (the shared timers) has gone on by the given time.
        /// </summary>
        static void StepFor(BadGolfGame game, int milliseconds)
        {
            bool done = false;
            TimerManager.Instance.Add(milliseconds, t => done = true);
            StepUntil(game, () => done);
        }

        /// <summary>
        /// The game's screen manager on an empty save folder, with the courses loaded from it.
        /// </summary>
        ScreenManager Open(BadGolfGame game)
        {
            ScreenManager manager = game.Components.OfType<ScreenManager>().First();
            manager.StorageDevice = new FolderSaveDevice(folder);
            game.RunOneFrame();
            CourseData.HighScores = null;
            CourseData.LoadCourses(manager);
            return manager;
        }

        /// <summary>
        /// Starts the course and runs until every ball rests on the first tee.
        /// </summary>
        static BadGolfGamePlayScreen Play(BadGolfGame game, ScreenManager manager, string course, List<Player> players)
        {
            BadGolfGamePlayScreen screen = new BadGolfGamePlayScreen(course, players);
            manager.AddScreen(screen);
            StepUntil(game, () => players.All(p => p.CurrentPlayerState == Player.PlayerState.Aiming));
            return screen;
        }

        /// <summary>
        /// The open scorecard, not one still closing from the hole before.
        /// </summary>
        static BadGolfCourseResultsScreen Scorecard(ScreenManager manager)
        {
            return manager.GetScreens().OfType<BadGolfCourseResultsScreen>().SingleOrDefault(s => !s.IsExiting);
        }

        /// <summary>
        /// Each player in turn finishes the hole with the score and time given; the scorecard opens
        /// only once the last one is done, and is accepted.
        /// </summary>
        static void FinishHole(BadGolfGame game, ScreenManager manager, List<Player> players, int[] scores, double[] times)
        {
            for (int i = 0; i < players.Count; i++)
            {
                Assert.Null(Scorecard(manager));
                players[i].RoundScores.Add(scores[i]);
                players[i].RoundTimes.Add(times[i]);
                players[i].CurrentPlayerState = Player.PlayerState.DoneWithHole;
                game.RunOneFrame();
            }
            Scorecard(manager).HandleInput(Press(Keys.Enter));
        }

        [Fact]
        public void EachHoleOfEachCourseLoadsAndTheScorecardLeadsOnUntilTheTrialEndsUnsavedAtTheMenu()
        {
            using (BadGolfGame game = new BadGolfGame())
            {
                ScreenManager manager = Open(game);
                foreach (CourseDescription course in CourseData.AllCourses.AllCourses)
                {
                    List<Player> players = new List<Player> { new Player(PlayerIndex.One), new Player(PlayerIndex.Two) };
                    Play(game, manager, course.CourseName, players);
                    players[0].PlayerName = "One";
                    players[1].PlayerName = "Two";
                    foreach (HoleDescription hole in course.HoleList)
                    {
                        // The balls rest on this hole's own tee, just below its start point.
                        StepUntil(game, () => players.All(p => p.CurrentPlayerState == Player.PlayerState.Aiming));
                        Vector2 ball = players[1].GetBallPosition();
                        Assert.InRange(ball.X - (hole.BallStartPosition.X * 24f + 640f), -1f, 1f);
                        Assert.InRange(ball.Y - (360f - hole.BallStartPosition.Y * 18f), 0f, 5f);

                        FinishHole(game, manager, players, new int[] { 3, 4 }, new double[] { 11, 9 + hole.HoleNumber });
                        Assert.True(hole.Completed);
                    }

                    // Totals over both holes: 6 against 8 strokes, 22 against 21 seconds.
                    Assert.Equal(6, course.LowestScore);
                    Assert.Equal("One", course.LowestScorePlayer);
                    Assert.Equal(21f, course.FastestTime);
                    Assert.Equal("Two", course.FastestTimePlayer);
                    Assert.False(CourseData.GetCourseByName("Castles and Towers").Unlocked);
                    Assert.False(Directory.Exists(folder));
                    StepUntil(game, () => manager.GetScreens().Last() is BadGolfMainMenuScreen);
                    Assert.IsType<BackgroundScreen>(manager.GetScreens()[0]);
                }
            }
        }

        [Fact]
        public void KeysAimAndShootAndTheBallFliesLandsAndRests()
        {
            using (BadGolfGame game = new BadGolfGame())
            {
                Player player = new Player(PlayerIndex.One);
                BadGolfGamePlayScreen screen = Play(game, Open(game), "Ice Planet", new List<Player> { player });

                // D and A turn the arrow 0.02 a frame while held; from straight up to a little right.
                for (int i = 0; i < 10; i++)
                {
                    screen.HandleInput(Press(Keys.D));
                }
                for (int i = 0; i < 5; i++)
                {
                    screen.HandleInput(Press(Keys.A));
                }
                Assert.Equal(MathHelper.ToRadians(-90) + 0.1f, player.ArrowDirection, 4);

                // S starts the power meter, S again at a quarter shoots.
                screen.HandleInput(Press(Keys.S));
                Assert.Equal(Player.PlayerState.SettingPower, player.CurrentPlayerState);
                StepUntil(game, () => player.PowerShotLocation.Width >= 25);
                screen.HandleInput(Press(Keys.S));
                Assert.Equal(Player.PlayerState.Running, player.CurrentPlayerState);

                StepUntil(game, () => player.GetBallPosition().Y < 480);
                StepUntil(game, () => player.CurrentPlayerState == Player.PlayerState.Aiming);
                Assert.Equal(1, player.StrokeCount);
                Assert.InRange(player.GetBallPosition().X, 140f, 370f);
                Assert.InRange(player.GetBallPosition().Y, 557f, 558f);
            }
        }

        [Fact]
        public void GreenMakesAPuttSandStopsTheBallWaterCostsAStrokeAndOnlyASlowBallDropsInTheCup()
        {
            using (BadGolfGame game = new BadGolfGame())
            {
                Player green = new Player(PlayerIndex.One);
                Player sand = new Player(PlayerIndex.Two);
                Player water = new Player(PlayerIndex.Three);
                Player cup = new Player(PlayerIndex.Four);
                Play(game, Open(game), "Ice Planet", new List<Player> { green, sand, water, cup });

                // The green and sand balls fall 3 m.
                green.SetBallPosition(new Vector2(16f, -8f));
                sand.SetBallPosition(new Vector2(-8.75f, -8f));

                // Sand stops the ball dead where it lands: it never bounces back up.
                StepUntil(game, () => sand.GetBallPosition().Y > 556f);
                for (int i = 0; i < 10; i++)
                {
                    float y = sand.GetBallPosition().Y;
                    game.RunOneFrame();
                    Assert.True(sand.GetBallPosition().Y >= y);
                }
                Assert.Equal(Player.ShotType.Normal, sand.CurrentShotType);
                float landed = sand.GetBallPosition().Y;

                // A ball dropping 0.13 m into the cup is slow enough to go in.
                cup.StrokeCount = 2;
                cup.SetBallPosition(new Vector2(20f, -10.3f));
                StepUntil(game, () => cup.CurrentPlayerState == Player.PlayerState.InTheCup);
                StepFor(game, 1500);
                Assert.Equal(Player.PlayerState.InTheCup, cup.CurrentPlayerState);
                Assert.Empty(cup.RoundScores);
                Assert.Equal(landed, sand.GetBallPosition().Y);
                // On the green the arrow points along it at the flag.
                Assert.Equal(Player.PlayerState.Aiming, green.CurrentPlayerState);
                Assert.Equal(Player.ShotType.Putt, green.CurrentShotType);
                green.ArrowDirection = 1f;
                game.RunOneFrame();
                Assert.Equal(0f, green.ArrowDirection);
                StepFor(game, 700);
                Assert.Equal(Player.PlayerState.DoneWithHole, cup.CurrentPlayerState);
                Assert.Equal(new int[] { 2 }, cup.RoundScores);
                Assert.Single(cup.RoundTimes);

                // A ball falling 2.6 m reaches the cup too fast (squared speed about 80) and stays out.
                green.SetBallPosition(new Vector2(20f, -7.8f));
                water.LastShotLocation = new Vector2(-21.6667f, -10.85f);
                water.SetBallPosition(new Vector2(3f, -10f));
                StepUntil(game, () => water.CurrentPlayerState == Player.PlayerState.InTheWaterDelay);
                Assert.Equal(1, water.StrokeCount);
                StepFor(game, 2000);
                Assert.Equal(Player.PlayerState.InTheWaterDelay, water.CurrentPlayerState);
                StepFor(game, 800);
                Assert.Equal(Player.PlayerState.Aiming, water.CurrentPlayerState);
                Assert.InRange(water.GetBallPosition().X, 119f, 121f);
                Assert.Equal(Player.PlayerState.Aiming, green.CurrentPlayerState);
                Assert.Equal(Player.ShotType.Putt, green.CurrentShotType);
            }
        }

        [Fact]
        public void OutsideTheTrialTheLastScorecardSavesTheRecordAndUnlocksTheNextCourse()
        {
            Guide.IsTrialMode = false;
            try
            {
                using (BadGolfGame game = new BadGolfGame())
                {
                    ScreenManager manager = Open(game);
                    List<Player> players = new List<Player> { new Player(PlayerIndex.One) };
                    Play(game, manager, "Ice Planet", players);
                    FinishHole(game, manager, players, new int[] { 2 }, new double[] { 5 });
                    FinishHole(game, manager, players, new int[] { 3 }, new double[] { 6 });

                    Assert.True(CourseData.GetCourseByName("Castles and Towers").Unlocked);
                    Assert.True(File.Exists(Path.Combine(folder, "BadGolf", "unlocks.sav")));
                    CourseData.HighScores = null;
                    CourseData.LoadHighScores(manager.StorageDevice);
                    CourseHighScoreDescription record = CourseData.GetHighScoreByName("Ice Planet");
                    Assert.Equal(5, record.LowestScore);
                    Assert.Equal(11f, record.FastestTime);
                }
            }
            finally
            {
                Guide.IsTrialMode = true;
                CourseData.HighScores = null;
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
