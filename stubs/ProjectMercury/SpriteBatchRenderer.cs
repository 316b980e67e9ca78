// Stands in for the Mercury particle engine's renderer (ProjectMercury.Renderers), which no package registry serves.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;

namespace ProjectMercury.Renderers
{
    /// <summary>
    /// Draws each particle as a square of its emitter's colour, fading out over the particle's term.
    /// </summary>
    public class SpriteBatchRenderer
    {
        SpriteBatch spriteBatch;
        Texture2D pixel;

        public IGraphicsDeviceService GraphicsDeviceService { get; set; }

        /// <summary>
        /// Makes the sprite batch and the one white pixel the squares are drawn with.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            spriteBatch = new SpriteBatch(GraphicsDeviceService.GraphicsDevice);
            pixel = new Texture2D(GraphicsDeviceService.GraphicsDevice, 1, 1);
            pixel.SetData(new Color[] { Color.White });
        }

        /// <summary>
        /// Draws the live particles of every emitter of the effect, in screen pixels.
        /// </summary>
        public void RenderEffect(ParticleEffect effect)
        {
            spriteBatch.Begin();
            foreach (Emitter emitter in effect.Emitters)
            {
                foreach (Particle particle in emitter.Particles)
                {
                    Rectangle square = new Rectangle((int)particle.Position.X, (int)particle.Position.Y,
                        (int)emitter.ReleaseScale, (int)emitter.ReleaseScale);
                    spriteBatch.Draw(pixel, square, new Color(emitter.ReleaseColour.Value) * (1f - particle.Age / emitter.Term));
                }
            }
            spriteBatch.End();
        }
    }
}
