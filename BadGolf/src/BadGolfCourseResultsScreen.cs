/*
 * Draws a scorecard table over the dimmed course and turns one select or cancel into Accepted or
 * Cancelled. The layout comes from three constants: each hole gets a column ColumnWidth apart
 * starting at FirstColumn, the total and time columns follow the last hole, and each row sits
 * RowHeight below the one before.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ATSGameLibrary;
using BadGolfData;

namespace BadGolf
{
    /// <summary>
    /// Scorecard shown over the course after each hole: par and every player's strokes per hole,
    /// their totals and times. Select raises Accepted and cancel raises Cancelled, each before the
    /// screen exits.
    /// </summary>
    public class BadGolfCourseResultsScreen : GameScreenBase
    {
        const int FirstColumn = 360;
        const int ColumnWidth = 70;
        const int RowHeight = 40;

        CourseDescription Course;
        List<Player> PlayerList;

        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        public BadGolfCourseResultsScreen(CourseDescription course, List<Player> players)
        {
            Course = course;
            PlayerList = players;

            // As a popup it leaves the screen beneath still drawn, which the fade in Draw then
            // dims.
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.25);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // A null player lets any controller or the keyboard answer.
            if (input.IsMenuSelect(null, out playerIndex))
            {
                if (Accepted != null)
                {
                    // Handlers run while the screen is still on the stack; ExitScreen then starts
                    // the 0.25 s slide off rather than removing it at once.
                    Accepted(this, EventArgs.Empty);
                }
                ExitScreen();
            }
            else if (input.IsMenuCancel(null, out playerIndex))
            {
                if (Cancelled != null)
                {
                    Cancelled(this, EventArgs.Empty);
                }
                ExitScreen();
            }
        }

        /// <summary>
        /// One column per hole, then the total and the time; holes a player has not finished stay
        /// blank.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Called before sb.Begin since it opens its own batch; when fully on, black covers the
            // view at alpha 0.67.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2.0f / 3.0f);

            SpriteBatch sb = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.GameFont;
            Color color = new Color(255, 255, 255) * TransitionAlpha;
            int holes = Course.HoleList.Count;
            // With 9 holes the total column sits at 360 + 9 × 70 = 990 and the time column at
            // 1090.
            int totalColumn = FirstColumn + holes * ColumnWidth;
            int y = 200;

            sb.Begin();

            Vector2 titleSize = ScreenManager.MenuFont.MeasureString(Course.CourseName);
            // 640 is the middle of the 1280-wide back buffer, so the title is centred there.
            sb.DrawString(ScreenManager.MenuFont, Course.CourseName, new Vector2(640 - titleSize.X / 2, 100), color);

            sb.DrawString(font, "Hole", new Vector2(160, y), color);
            sb.DrawString(font, "Total", new Vector2(totalColumn, y), color);
            sb.DrawString(font, "Time", new Vector2(totalColumn + 100, y), color);
            y += RowHeight;
            sb.DrawString(font, "Par", new Vector2(160, y), color);

            int totalPar = 0;
            for (int i = 0; i < holes; i++)
            {
                // Hole numbers go one RowHeight up, in the header row at 200 beside Hole, while
                // par goes in the row at 240.
                sb.DrawString(font, (i + 1).ToString(), new Vector2(FirstColumn + i * ColumnWidth, y - RowHeight), color);
                sb.DrawString(font, Course.HoleList[i].Par.ToString(), new Vector2(FirstColumn + i * ColumnWidth, y), color);
                totalPar += Course.HoleList[i].Par;
            }
            sb.DrawString(font, totalPar.ToString(), new Vector2(totalColumn, y), color);

            foreach (Player p in PlayerList)
            {
                y += RowHeight;
                int totalScore = 0;
                double totalTime = 0;
                sb.DrawString(font, p.PlayerName, new Vector2(160, y), p.PlayerColor * TransitionAlpha);
                // The loop runs only over recorded scores, so unfinished holes stay blank, and
                // RoundTimes needs at least as many entries as RoundScores.
                for (int i = 0; i < p.RoundScores.Count; i++)
                {
                    sb.DrawString(font, p.RoundScores[i].ToString(), new Vector2(FirstColumn + i * ColumnWidth, y), color);
                    totalScore += p.RoundScores[i];
                    totalTime += p.RoundTimes[i];
                }
                sb.DrawString(font, totalScore.ToString(), new Vector2(totalColumn, y), color);
                // The time keeps one decimal, so 83.27 seconds shows as 83.3 s.
                sb.DrawString(font, totalTime.ToString("0.0") + " s", new Vector2(totalColumn + 100, y), color);
            }

            sb.End();
        }
    }
}
