// Part of the working replacement for the Farseer Physics engine, which no package serves.
namespace FarseerPhysics.Common
{
    /// <summary>
    /// Solver settings shared by every world.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Passes over a body's contacts in each sub-step that settle bounce and friction.
        /// </summary>
        public static int VelocityIterations = 8;

        /// <summary>
        /// Passes over a body's contacts in each sub-step that push it out of the shapes it overlaps.
        /// </summary>
        public static int PositionIterations = 3;
    }
}
