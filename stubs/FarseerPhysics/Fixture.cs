// Part of the working replacement for the Farseer Physics engine, which no package serves.
using System;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Called with the fixture it belongs to first when a contact begins; false refuses the
    /// contact, which then gets no response while it lasts.
    /// </summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>
    /// Called with the fixture it belongs to first when a contact ends.
    /// </summary>
    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    /// <summary>
    /// Collision groups: a fixture belongs to some and collides with some.
    /// </summary>
    [Flags]
    public enum CollisionCategory
    {
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
        Cat4 = 8,
        All = int.MaxValue
    }

    /// <summary>
    /// A shape attached to a body, with its surface and filtering settings.
    /// </summary>
    public class Fixture
    {
        public float Friction = 0.2f;
        public float Restitution;

        /// <summary>
        /// A sensor reports contacts but nothing bounces off it.
        /// </summary>
        public bool IsSensor;

        public CollisionCategory CollisionCategories = CollisionCategory.Cat1;
        public CollisionCategory CollidesWith = CollisionCategory.All;
        public OnCollisionEventHandler OnCollision;
        public OnSeparationEventHandler OnSeparation;

        internal Shape Shape;

        internal Fixture(Body body, Shape shape)
        {
            Body = body;
            Shape = shape;
        }

        public Body Body { get; private set; }

        /// <summary>
        /// Two fixtures meet only when each one collides with a category of the other.
        /// </summary>
        internal bool ShouldCollide(Fixture other)
        {
            return (CollidesWith & other.CollisionCategories) != 0 && (other.CollidesWith & CollisionCategories) != 0;
        }
    }
}
