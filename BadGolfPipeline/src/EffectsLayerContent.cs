using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace BadGolfPipeline
{
    /// <summary>
    /// A hole's effects layer as written in XML: the members of the game's EffectsTextureData in the
    /// same order, with the texture given as a reference to an image file.
    /// </summary>
    public class EffectsLayerContent
    {
        public List<Rectangle> WaterHazards;
        public List<Rectangle> SandHazards;
        public Rectangle PuttingGreen;
        public Rectangle FlagRectangle;
        public Vector2 StartPoint;
        public Vector2 FlagLocation;
        public ExternalReference<TextureContent> EffectTexture;
    }

    /// <summary>
    /// The built effects layer, read by the game as EffectsTextureData: same members in the same order,
    /// with the texture built in.
    /// </summary>
    [ContentSerializerRuntimeType("BadGolf.EffectsTextureData, BadGolf")]
    public class EffectsTextureDataContent
    {
        public List<Rectangle> WaterHazards;
        public List<Rectangle> SandHazards;
        public Rectangle PuttingGreen;
        public Rectangle FlagRectangle;
        public Vector2 StartPoint;
        public Vector2 FlagLocation;
        public TextureContent EffectTexture;
    }
}
