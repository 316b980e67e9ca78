// Stands in for the Mercury particle engine (ProjectMercury), which no package registry serves: a plain
// particle system with the members the game calls, its effects loaded from content XML.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
    /// <summary>
    /// A particle effect: the emitters that a trigger releases particles from.
    /// </summary>
    public class ParticleEffect
    {
        /// <summary>
        /// The emitters, as listed in the effect's XML.
        /// </summary>
        public List<Emitter> Emitters;

        /// <summary>
        /// The emitter at the given index.
        /// </summary>
        public Emitter this[int index]
        {
            get { return Emitters[index]; }
        }

        /// <summary>
        /// Particles are drawn as plain squares, so there is nothing to load.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
        }

        /// <summary>
        /// Starts every emitter with no particles alive.
        /// </summary>
        public void Initialise()
        {
            foreach (Emitter emitter in Emitters)
            {
                emitter.Particles = new List<Particle>();
            }
        }

        /// <summary>
        /// Releases particles from every emitter at a screen position.
        /// </summary>
        public void Trigger(Vector2 position)
        {
            foreach (Emitter emitter in Emitters)
            {
                emitter.Trigger(position);
            }
        }

        /// <summary>
        /// Moves and ages the particles by the seconds gone.
        /// </summary>
        public void Update(float seconds)
        {
            foreach (Emitter emitter in Emitters)
            {
                emitter.Update(seconds);
            }
        }
    }
}
