/*
 * Loads the course definitions from content and merges saved high scores into them, keeping both
 * as static state shared by every caller. LoadCourses reads the save file through the storage
 * device, then marks courses unlocked and copies record times, scores and player names onto the
 * matching CourseDescription objects. Saving and loading go through the device with a callback
 * that writes or reads HighScores as XML and closes the stream. A failure while reading or merging
 * the scores resets HighScores to an empty list.
 */
using System;
using System.Collections.Generic;
using BadGolfData;
using ATSGameLibrary;
using EasyStorage;
using System.Xml.Serialization;
using System.IO;

namespace BadGolf
{
    public class CourseData
    {
        public static AllCoursesDescription AllCourses;
        public static AllHighScoresDescription HighScores;

        /// <summary>
        /// Must run before GetCourseByName is used, because that method walks the AllCourses field
        /// filled here.
        /// </summary>
        public static void LoadCourses(ScreenManager screenManager)
        {
            AllCourses = screenManager.ContentManager.Load<AllCoursesDescription>("Courses\\AllCourses");
            try
            {
                if (screenManager.StorageDevice.IsReady)
                {
                    LoadHighScores(screenManager.StorageDevice);
                }

                // Covers a device that was not ready or a load that set nothing, so the loop below
                // always has a list to walk.
                if (HighScores == null)
                {
                    HighScores = new AllHighScoresDescription();
                }

                if (HighScores.AllHighScores == null)
                {
                    HighScores.AllHighScores = new List<CourseHighScoreDescription>();
                }

                foreach (CourseHighScoreDescription oneCourse in HighScores.AllHighScores)
                {
                    // A saved entry unlocks its own course and the course it names in
                    // WillUnlockCourse, if any; a course name missing from AllCourses gives null
                    // here, throws, and the catch below discards every saved score.
                    GetCourseByName(oneCourse.CourseName).Unlocked = true;
                    // WillUnlockCourse may be null or name no course; GetCourseByName then returns
                    // null, and the check below skips it.
                    CourseDescription nextCourse = GetCourseByName(GetCourseByName(oneCourse.CourseName).WillUnlockCourse);
                    if (nextCourse != null)
                        nextCourse.Unlocked = true;

                    GetCourseByName(oneCourse.CourseName).FastestTime = oneCourse.FastestTime;
                    GetCourseByName(oneCourse.CourseName).FastestTimePlayer = oneCourse.FastestTimePlayer;
                    GetCourseByName(oneCourse.CourseName).LowestScore = oneCourse.LowestScore;
                    GetCourseByName(oneCourse.CourseName).LowestScorePlayer = oneCourse.LowestScorePlayer;
                }
            }
            catch (Exception)
            {
                // If error processing the high scores, then erase the high scores
                HighScores = new AllHighScoresDescription();
                HighScores.AllHighScores = new List<CourseHighScoreDescription>();
            }
        }

        /// <summary>
        /// A linear search by exact, case-sensitive name. It returns the first match, so a
        /// duplicated name hides later courses, and it returns null when nothing matches.
        /// </summary>
        public static CourseDescription GetCourseByName(string CourseName)
        {
            foreach (CourseDescription courseDescription in AllCourses.AllCourses)
            {
                if (courseDescription.CourseName == CourseName)
                {
                    return courseDescription;
                }
            }

            return null;
        }

        public static CourseHighScoreDescription GetHighScoreByName(string CourseName)
        {
            // Guards calls made before any scores are loaded. A HighScores whose AllHighScores
            // list is null would still throw in the loop.
            if (HighScores == null)
            {
                return null;
            }
            foreach (CourseHighScoreDescription courseHighScoreDescription in HighScores.AllHighScores)
            {
                if (courseHighScoreDescription.CourseName == CourseName)
                {
                    return courseHighScoreDescription;
                }
            }

            return null;
        }

        public static void SaveHighScores(IAsyncSaveDevice device)
        {
            if (device.IsReady)
            {
                // The folder and file name must match those in LoadHighScores so the same file is
                // read back.
                device.Save("BadGolf",
                    "unlocks.sav",
                    SaveHighScoresData);
            }
        }

        public static void LoadHighScores(IAsyncSaveDevice device)
        {
            if (device.IsReady)
            {
                device.Load("BadGolf",
                    "unlocks.sav",
                    LoadHighScoresData);
            }
        }

        private static void SaveHighScoresData(System.IO.Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AllHighScoresDescription));
            serializer.Serialize(stream, CourseData.HighScores);
            // The callback closes the stream itself once writing is done.
            stream.Close();
        }

        private static void LoadHighScoresData(System.IO.Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AllHighScoresDescription));
            try
            {
                // Unreadable or malformed XML falls back to an empty score set instead of throwing
                // to the caller.
                HighScores = (AllHighScoresDescription)serializer.Deserialize(stream);
            }
            catch (Exception)
            {
                HighScores = new AllHighScoresDescription();
                HighScores.AllHighScores = new List<CourseHighScoreDescription>();
            }
            stream.Close();
        }
    }
}
