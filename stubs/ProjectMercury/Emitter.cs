// Stands in for the Mercury particle engine's emitters (ProjectMercury.Emitters), which no package registry serves.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ProjectMercury.Emitters
{
    /// <summary>
    /// A colour setting of an emitter, as red, green and blue from 0 to 1.
    /// </summary>
    public class ColourValue
    {
        public Vector3 Value;
    }

    /// <summary>
    /// One particle, in screen pixels.
    /// </summary>
    internal class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public float Age;
    }

    /// <summary>
    /// Releases particles where it is triggered and moves them until their term is over.
    /// </summary>
    public class Emitter
    {
        static Random random = new Random();

        /// <summary>
        /// Most particles alive at once.
        /// </summary>
        public int Budget;

        /// <summary>
        /// Seconds a particle lives.
        /// </summary>
        public float Term;

        /// <summary>
        /// Particles released per trigger.
        /// </summary>
        public int ReleaseQuantity;

        /// <summary>
        /// Highest release speed in pixels per second; each particle gets a random speed and direction.
        /// </summary>
        public float ReleaseSpeed;

        /// <summary>
        /// Width of the line, centred on the trigger point, along which particles are released.
        /// </summary>
        public float Length;

        /// <summary>
        /// Acceleration of every particle in pixels per second squared (y down).
        /// </summary>
        public Vector2 Gravity;

        /// <summary>
        /// Size in pixels of the square drawn for a particle.
        /// </summary>
        public float ReleaseScale;

        /// <summary>
        /// Colour of the particles released; the game sets it before a trigger.
        /// </summary>
        public ColourValue ReleaseColour;

        internal List<Particle> Particles;

        internal void Trigger(Vector2 position)
        {
            for (int i = 0; i < ReleaseQuantity && Particles.Count < Budget; i++)
            {
                double angle = random.NextDouble() * MathHelper.TwoPi;
                float speed = (float)random.NextDouble() * ReleaseSpeed;
                Particle particle = new Particle();
                particle.Position = position + new Vector2(((float)random.NextDouble() - 0.5f) * Length, 0f);
                particle.Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
                Particles.Add(particle);
            }
        }

        internal void Update(float seconds)
        {
            foreach (Particle particle in Particles)
            {
                particle.Velocity += Gravity * seconds;
                particle.Position += particle.Velocity * seconds;
                particle.Age += seconds;
            }
            Particles.RemoveAll(p => p.Age >= Term);
        }
    }
}
