/*
 * Plain data classes describe golf courses, their holes and per-course best scores, shaped for
 * both XmlSerializer and the XNA content pipeline. Members marked with both ignore attributes are
 * left out of either serialized form and must be set at runtime. The wrapper classes at the end
 * hold whole lists, so a full set of courses or scores reads and writes as one object.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace BadGolfData
{
    public class HoleDescription
    {
        /// <summary>
        /// These textures are runtime-only, so a deserialized hole has all four null until code
        /// assigns them.
        /// </summary>
        [XmlIgnore]
        [ContentSerializerIgnore]
        public Texture2D BackgroundLayer;
        [ContentSerializerIgnore]
        [XmlIgnore]
        public Texture2D PhysicsLayer;
        [XmlIgnore]
        [ContentSerializerIgnore]
        public Texture2D EffectsLayer;
        [XmlIgnore]
        [ContentSerializerIgnore]
        public Texture2D ForegroundLayer;

        public string HoleName
        {
            get;set;
        }

        public int HoleNumber
        {
            get;
            set;
        }

        public int Par
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the Texture2D fields, these layer names are serialized.
        /// </summary>
        public string BackgroundLayerName;


        public string PhysicsLayerName;
        public string EffectsLayerName;
        
        public string ForegroundLayerName;
        
        /// <summary>
        /// Not serialized, so each load resets it to false.
        /// </summary>
        [ContentSerializerIgnore]
        [XmlIgnore]
        public bool Completed;
        
        /// <summary>
        /// Not serialized, so each load resets it to Vector2.Zero.
        /// </summary>
        [ContentSerializerIgnore]
        [XmlIgnore]
        public Vector2 BallStartPosition;

    }

    public class CourseDescription
    {
        public string CourseName
        {
            get;
            set;
        }

        public string CourseThumbnailContent
        {
            get;
            set;
        }

        public int CourseDifficultyRating
        {
            get;
            set;
        }

        public string WillUnlockCourse;

        public bool Unlocked;

        public int LowestScore;
        public string LowestScorePlayer;

        public float FastestTime;
        public string FastestTimePlayer;

        public List<HoleDescription> HoleList;
    }

    /// <summary>
    /// Repeats the record fields of CourseDescription without its hole list, unlock state or
    /// thumbnail.
    /// </summary>
    public class CourseHighScoreDescription
    {
        public string CourseName
        {
            get;
            set;
        }

        public int LowestScore;
        public string LowestScorePlayer;

        public float FastestTime;
        public string FastestTimePlayer;
    }

    public class AllCoursesDescription
    {
        public List<CourseDescription> AllCourses;
    }

    public class AllHighScoresDescription
    {
        public List<CourseHighScoreDescription> AllHighScores;
    }
}
