// Part of the working replacement for the Farseer Physics engine, which no package serves.
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Static bodies stay put; dynamic ones fall, move and collide.
    /// </summary>
    public enum BodyType
    {
        Static,
        Dynamic
    }

    /// <summary>
    /// A rigid body: a position, a velocity and the fixtures that give it shape and mass.
    /// </summary>
    public class Body
    {
        public BodyType BodyType;
        public Vector2 Position;
        public Vector2 LinearVelocity;
        public float AngularVelocity;
        public float LinearDamping;
        public float AngularDamping;
        public bool FixedRotation;
        public object UserData;
        public List<Fixture> FixtureList = new List<Fixture>();

        internal World World;

        /// <summary>
        /// The force applied since the last step; the step uses it once and clears it.
        /// </summary>
        internal Vector2 Force;

        internal Body(World world, Vector2 position)
        {
            World = world;
            Position = position;
            world.BodyList.Add(this);
        }

        /// <summary>
        /// Turning angle in radians, counter-clockwise.
        /// </summary>
        public float Rotation { get; internal set; }

        public bool IsStatic
        {
            get { return BodyType == BodyType.Static; }
            set { BodyType = value ? BodyType.Static : BodyType.Dynamic; }
        }

        /// <summary>
        /// One of the contacts in which a fixture of this body touches another, or null if none
        /// touches.
        /// </summary>
        public Contact ContactList
        {
            get { return World.ContactList.Find(c => c.FixtureA.Body == this || c.FixtureB.Body == this); }
        }

        /// <summary>
        /// Density times area over the fixtures; 1 for a body without area.
        /// </summary>
        internal float Mass
        {
            get
            {
                float mass = 0f;
                foreach (Fixture fixture in FixtureList)
                {
                    mass += fixture.Shape.Density * fixture.Shape.Area;
                }
                return mass > 0f ? mass : 1f;
            }
        }

        public Fixture CreateFixture(Shape shape)
        {
            Fixture fixture = new Fixture(this, shape);
            FixtureList.Add(fixture);
            return fixture;
        }

        /// <summary>
        /// Removes the fixture and drops its contacts without separation calls.
        /// </summary>
        public void DestroyFixture(Fixture fixture)
        {
            FixtureList.Remove(fixture);
            World.ContactList.RemoveAll(c => c.FixtureA == fixture || c.FixtureB == fixture);
        }

        /// <summary>
        /// Adds a force (newtons) that acts during the next step only.
        /// </summary>
        public void ApplyForce(Vector2 force)
        {
            Force += force;
        }

        /// <summary>
        /// Changes the velocity at once by impulse / mass.
        /// </summary>
        public void ApplyLinearImpulse(ref Vector2 impulse)
        {
            LinearVelocity += impulse / Mass;
        }
    }
}
