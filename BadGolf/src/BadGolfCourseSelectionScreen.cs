using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ATSGameLibrary;
using BadGolfData;

namespace BadGolf
{
    /// <summary>
    /// Pages left and right through the courses, showing each one's thumbnail, difficulty and
    /// records, and starts an unlocked course for the players the lobby passed in.
    /// </summary>
    public class BadGolfCourseSelectionScreen : GameScreenBase
    {
        List<Player> PlayerList;
        int CurrentCourse;

        List<Texture2D> Thumbnails;
        Texture2D _aButton;
        Texture2D _bButton;
        Texture2D _dpadleft;
        Texture2D _dpadright;
        SoundEffect ErrorSound;

        /// <summary>
        /// Keeps the lobby's own list, so the game plays with the players who joined there.
        /// </summary>
        public BadGolfCourseSelectionScreen(List<Player> players)
        {
            PlayerList = players;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // One thumbnail per course, in the order of AllCourses, so CurrentCourse indexes both.
            Thumbnails = new List<Texture2D>();
            foreach (CourseDescription course in CourseData.AllCourses.AllCourses)
            {
                Thumbnails.Add(ContentManager.Load<Texture2D>(course.CourseThumbnailContent));
            }

            _aButton = ContentManager.Load<Texture2D>(@"xbox\a");
            _bButton = ContentManager.Load<Texture2D>(@"xbox\b");
            _dpadleft = ContentManager.Load<Texture2D>(@"xbox\dpadl");
            _dpadright = ContentManager.Load<Texture2D>(@"xbox\dpadr");
            ErrorSound = ContentManager.Load<SoundEffect>(@"Sounds\MenuFail");
        }

        /// <summary>
        /// Left and right wrap around the course list; select starts an unlocked course and
        /// refuses a locked one with the fail sound; cancel returns to the lobby.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            int count = CourseData.AllCourses.AllCourses.Count;

            if (input.IsNewKeyPress(Keys.Left, null, out playerIndex) ||
                input.IsNewButtonPress(Buttons.DPadLeft, null, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickLeft, null, out playerIndex))
            {
                CurrentCourse = (CurrentCourse + count - 1) % count;
            }
            if (input.IsNewKeyPress(Keys.Right, null, out playerIndex) ||
                input.IsNewButtonPress(Buttons.DPadRight, null, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickRight, null, out playerIndex))
            {
                CurrentCourse = (CurrentCourse + 1) % count;
            }

            if (input.IsMenuSelect(null, out playerIndex))
            {
                CourseDescription course = CourseData.AllCourses.AllCourses[CurrentCourse];
                if (course.Unlocked)
                {
                    BadGolfLoadingScreen.Load(ScreenManager, true,
                        new BadGolfGamePlayScreen(course.CourseName, PlayerList));
                }
                else
                {
                    ErrorSound.Play();
                }
            }
            else if (input.IsMenuCancel(null, out playerIndex))
            {
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 7.0f / 8.0f);

            SpriteBatch sb = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.GameFont;
            CourseDescription course = CourseData.AllCourses.AllCourses[CurrentCourse];
            Color color = new Color(255, 255, 255) * TransitionAlpha;

            // A record of zero or less has never been set (the play screen treats it the same way).
            string score = "Best Score: " + (course.LowestScore > 0 ?
                course.LowestScore + " by " + course.LowestScorePlayer : "-");
            string time = "Best Time: " + (course.FastestTime > 0 ?
                course.FastestTime.ToString("0.0") + " s by " + course.FastestTimePlayer : "-");

            sb.Begin();

            Vector2 nameSize = ScreenManager.MenuFont.MeasureString(course.CourseName);
            sb.DrawString(ScreenManager.MenuFont, course.CourseName, new Vector2(640 - nameSize.X / 2, 80), color);

            // A locked course's thumbnail is greyed out and marked.
            Rectangle thumbnail = new Rectangle(440, 150, 400, 225);
            sb.Draw(Thumbnails[CurrentCourse], thumbnail, course.Unlocked ? color : Color.DimGray * TransitionAlpha);
            if (!course.Unlocked)
            {
                Vector2 lockedSize = ScreenManager.MenuFont.MeasureString("Locked");
                sb.DrawString(ScreenManager.MenuFont, "Locked", new Vector2(640, 262) - lockedSize / 2, Color.Red * TransitionAlpha);
            }
            sb.Draw(_dpadleft, new Vector2(thumbnail.Left - 100, 230), color);
            sb.Draw(_dpadright, new Vector2(thumbnail.Right + 36, 230), color);

            sb.DrawString(font, "Difficulty: " + course.CourseDifficultyRating, new Vector2(440, 400), color);
            sb.DrawString(font, score, new Vector2(440, 435), color);
            sb.DrawString(font, time, new Vector2(440, 470), color);

            sb.Draw(_aButton, new Vector2(440, 550), color * (course.Unlocked ? 1 : .5f));
            sb.DrawString(font, "Play", new Vector2(515, 555), color * (course.Unlocked ? 1 : .5f));
            sb.Draw(_bButton, new Vector2(700, 550), color);
            sb.DrawString(font, "Back", new Vector2(775, 555), color);

            sb.End();
        }
    }
}
