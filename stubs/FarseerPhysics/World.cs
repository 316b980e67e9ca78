// Part of the working replacement for the Farseer Physics engine, which no package serves.
// It solves what the game needs: dynamic circles against static shapes (loops of edges, boxes).
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// The bodies under one gravity, and the contacts between them.
    /// </summary>
    public class World
    {
        /// <summary>
        /// Impact speed (m/s) below which nothing bounces, so a ball can come to rest.
        /// </summary>
        const float BounceThreshold = 1f;

        /// <summary>
        /// Gap within which a circle still counts as touching, so a resting one stays in contact.
        /// </summary>
        const float TouchSlop = 0.01f;

        internal List<Body> BodyList = new List<Body>();
        internal List<Contact> ContactList = new List<Contact>();
        Vector2 gravity;

        public World(Vector2 gravity)
        {
            this.gravity = gravity;
        }

        /// <summary>
        /// Advances dt seconds. Each dynamic body gets gravity, its force and damping, then moves
        /// in sub-steps of at most half its smallest circle's radius, so it cannot pass through
        /// an edge, and meets the static fixtures after each sub-step.
        /// </summary>
        public void Step(float dt)
        {
            foreach (Body body in BodyList)
            {
                if (body.BodyType != BodyType.Dynamic)
                {
                    continue;
                }
                body.LinearVelocity += (gravity + body.Force / body.Mass) * dt;
                body.LinearVelocity *= 1f / (1f + dt * body.LinearDamping);
                body.AngularVelocity *= 1f / (1f + dt * body.AngularDamping);
                body.Force = Vector2.Zero;

                float radius = float.MaxValue;
                foreach (Fixture fixture in body.FixtureList)
                {
                    if (fixture.Shape is CircleShape)
                    {
                        radius = Math.Min(radius, ((CircleShape)fixture.Shape).Radius);
                    }
                }
                int steps = Math.Max(1, (int)Math.Ceiling(body.LinearVelocity.Length() * dt / (0.5f * radius)));
                float h = dt / steps;
                for (int i = 0; i < steps; i++)
                {
                    body.Position += body.LinearVelocity * h;
                    body.Rotation += body.AngularVelocity * h;
                    UpdateContacts(body);
                    for (int j = 0; j < Settings.VelocityIterations; j++)
                    {
                        Solve(body, false);
                    }
                    for (int j = 0; j < Settings.PositionIterations; j++)
                    {
                        Solve(body, true);
                    }
                }
            }
        }

        #region Contacts

        /// <summary>
        /// Begins the contacts of the body's circles that now touch a static fixture, and ends the
        /// ones that no longer do, calling each fixture's handlers with itself first.
        /// </summary>
        void UpdateContacts(Body body)
        {
            foreach (Fixture fixture in body.FixtureList)
            {
                CircleShape circle = fixture.Shape as CircleShape;
                if (circle == null)
                {
                    continue;
                }
                foreach (Body other in BodyList)
                {
                    if (other.BodyType != BodyType.Static)
                    {
                        continue;
                    }
                    foreach (Fixture otherFixture in other.FixtureList)
                    {
                        Contact contact = ContactList.Find(c => c.FixtureA == fixture && c.FixtureB == otherFixture);
                        bool touching = fixture.ShouldCollide(otherFixture) &&
                            Touches(otherFixture, body.Position, circle.Radius + TouchSlop);
                        if (touching && contact == null)
                        {
                            contact = new Contact(fixture, otherFixture);
                            ContactList.Add(contact);
                            if (fixture.OnCollision != null && !fixture.OnCollision(fixture, otherFixture, contact))
                            {
                                contact.Enabled = false;
                            }
                            if (otherFixture.OnCollision != null && !otherFixture.OnCollision(otherFixture, fixture, contact))
                            {
                                contact.Enabled = false;
                            }
                        }
                        else if (!touching && contact != null)
                        {
                            ContactList.Remove(contact);
                            if (fixture.OnSeparation != null)
                            {
                                fixture.OnSeparation(fixture, otherFixture);
                            }
                            if (otherFixture.OnSeparation != null)
                            {
                                otherFixture.OnSeparation(otherFixture, fixture);
                            }
                        }
                    }
                }
            }
        }

        static bool Touches(Fixture fixture, Vector2 point, float reach)
        {
            Vector2 normal;
            for (int child = 0; child < fixture.Shape.ChildCount; child++)
            {
                if (fixture.Shape.Distance(child, fixture.Body.Position, point, out normal) < reach)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Response

        /// <summary>
        /// One pass over the body's enabled, solid contacts: for every part its circle overlaps,
        /// either pushes the body out or applies the bounce and friction impulses.
        /// </summary>
        void Solve(Body body, bool positions)
        {
            foreach (Contact contact in ContactList)
            {
                if (contact.FixtureA.Body != body || !contact.Enabled || contact.FixtureA.IsSensor || contact.FixtureB.IsSensor)
                {
                    continue;
                }
                float radius = ((CircleShape)contact.FixtureA.Shape).Radius;
                Shape shape = contact.FixtureB.Shape;
                for (int child = 0; child < shape.ChildCount; child++)
                {
                    Vector2 normal;
                    float depth = radius - shape.Distance(child, contact.FixtureB.Body.Position, body.Position, out normal);
                    if (depth <= 0f)
                    {
                        continue;
                    }
                    if (positions)
                    {
                        body.Position += normal * depth;
                    }
                    else
                    {
                        ApplyImpulses(contact, body, radius, normal);
                    }
                }
            }
        }

        /// <summary>
        /// Stops the circle moving into the surface (bouncing by the larger restitution above the
        /// threshold), then lets friction sqrt(f1 * f2) act on the sliding of its contact point,
        /// which turns the circle (a solid disc) towards rolling.
        /// </summary>
        static void ApplyImpulses(Contact contact, Body body, float radius, Vector2 normal)
        {
            float normalSpeed = Vector2.Dot(body.LinearVelocity, normal);
            if (normalSpeed >= 0f)
            {
                return;
            }
            float mass = body.Mass;
            float restitution = -normalSpeed > BounceThreshold ?
                Math.Max(contact.FixtureA.Restitution, contact.FixtureB.Restitution) : 0f;
            float normalImpulse = -(1f + restitution) * normalSpeed * mass;
            body.LinearVelocity += normal * (normalImpulse / mass);

            // The contact point is radius * -normal from the centre; it slides along the tangent
            // at the linear speed less the turning speed.
            Vector2 tangent = new Vector2(-normal.Y, normal.X);
            float inverseInertia = body.FixedRotation ? 0f : 2f / (mass * radius * radius);
            float slide = Vector2.Dot(body.LinearVelocity, tangent) - body.AngularVelocity * radius;
            float maxFriction = (float)Math.Sqrt(contact.FixtureA.Friction * contact.FixtureB.Friction) * normalImpulse;
            float frictionImpulse = MathHelper.Clamp(-slide / (1f / mass + radius * radius * inverseInertia), -maxFriction, maxFriction);
            body.LinearVelocity += tangent * (frictionImpulse / mass);
            body.AngularVelocity -= radius * inverseInertia * frictionImpulse;
        }

        #endregion
    }
}
