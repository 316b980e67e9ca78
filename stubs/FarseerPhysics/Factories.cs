// Part of the working replacement for the Farseer Physics engine, which no package serves.
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    /// <summary>
    /// Makes bodies in a world.
    /// </summary>
    public static class BodyFactory
    {
        /// <summary>
        /// Adds a static body without fixtures at the given position.
        /// </summary>
        public static Body CreateBody(World world, Vector2 position = default(Vector2))
        {
            return new Body(world, position);
        }
    }

    /// <summary>
    /// Makes a body and its fixture in one call.
    /// </summary>
    public static class FixtureFactory
    {
        /// <summary>
        /// Adds a static body at offset holding an axis-aligned width x height box centred on it.
        /// </summary>
        public static Fixture CreateRectangle(World world, float width, float height, float density, Vector2 offset = default(Vector2))
        {
            return BodyFactory.CreateBody(world, offset).CreateFixture(new RectangleShape(width, height, density));
        }
    }
}
