/*
 * Copies each hazard, green, flag and start value from the XML form to the runtime form unchanged;
 * the two hazard lists are shared, not duplicated. Only the texture is transformed.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace BadGolfPipeline
{
    /// <summary>
    /// Turns a hole's effects layer XML into the game's EffectsTextureData, building the referenced
    /// image into the same asset.
    /// </summary>
    [ContentProcessor(DisplayName = "Effects Layer - BadGolf")]
    public class EffectsLayerProcessor : ContentProcessor<EffectsLayerContent, EffectsTextureDataContent>
    {
        public override EffectsTextureDataContent Process(EffectsLayerContent input, ContentProcessorContext context)
        {
            EffectsTextureDataContent output = new EffectsTextureDataContent();
            output.WaterHazards = input.WaterHazards;
            output.SandHazards = input.SandHazards;
            output.PuttingGreen = input.PuttingGreen;
            output.FlagRectangle = input.FlagRectangle;
            output.StartPoint = input.StartPoint;
            output.FlagLocation = input.FlagLocation;
            // Builds the referenced image with the TextureProcessor and keeps the loaded result,
            // so the texture is written inside this asset rather than as a reference.
            output.EffectTexture = context.BuildAndLoadAsset<TextureContent, TextureContent>(input.EffectTexture, "TextureProcessor");
            return output;
        }
    }
}
