using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;

namespace BadGolf
{
    /// <summary>
    /// Texture data for the effects engine
    /// </summary>
    public class EffectsTextureData
    {
        /// <summary>
        /// List of water hazards
        /// </summary>
        public List<Rectangle> WaterHazards;

        /// <summary>
        /// List of sand hazards
        /// </summary>
        public List<Rectangle> SandHazards;

        /// <summary>
        /// Location of the putting green
        /// </summary>
        public Rectangle PuttingGreen;

        /// <summary>
        /// The target position, where the flag is
        /// </summary>
        public Rectangle FlagRectangle;

        /// <summary>
        /// Where the ball starts
        /// </summary>
        public Vector2 StartPoint;

        /// <summary>
        /// The location of the flag for displaying purposes only
        /// </summary>
        public Vector2 FlagLocation;

        /// <summary>
        /// This is actually the texture data for sand and water - the combination texture
        /// </summary>
        public Texture2D EffectTexture;
    }
}
