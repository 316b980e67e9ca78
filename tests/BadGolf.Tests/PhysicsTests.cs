/*
 * Checks how the Farseer world behaves under the game's settings: gravity of -15, a static loop
 * for the ground and a small dynamic ball with the game's friction, restitution and damping. The
 * constructor builds a fresh world for each test, Run steps it at a fixed rate, and AddBox places
 * a 2 x 1 box above the ground whose callbacks log each call and return a chosen accept value.
 * Tests then set the ball's position, velocity or force, step, and check its rest, bounce,
 * pass-through and tunnelling.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Xunit;

namespace BadGolf.Tests
{
    /// <summary>
    /// The physics stand-in's rules the game relies on, in a world built as LoadLevelTextures and
    /// Player.LoadContent build it: flat ground at world y = 0 from a loop on a body at (-26.67, 20).
    /// </summary>
    public class PhysicsTests
    {
        World world;
        Body ball;

        public PhysicsTests()
        {
            // Gravity points down the y axis, so up is positive y in these tests.
            world = new World(new Vector2(0, -15));
            // Corners are in body coordinates; with the body at (-26.67, 20) the top edge at -20
            // lands on world y 0, spanning x from about -26.67 to 26.67.
            Vertices outline = new Vertices(new Vector2[]
            {
                new Vector2(0, -20), new Vector2(53.3333f, -20), new Vector2(53.3333f, -40), new Vector2(0, -40)
            });
            Body terrain = BodyFactory.CreateBody(world, new Vector2(-53.3332f / 2f, 40f / 2f));
            terrain.CreateFixture(new LoopShape(outline));
            terrain.IsStatic = true;
            terrain.FixtureList[0].CollisionCategories = CollisionCategory.Cat2;
            terrain.FixtureList[0].CollidesWith = CollisionCategory.Cat1;

            ball = BodyFactory.CreateBody(world);
            ball.BodyType = BodyType.Dynamic;
            ball.AngularDamping = 5;
            ball.CreateFixture(new CircleShape(.13f));
            ball.FixtureList[0].Friction = .15f;
            ball.FixtureList[0].Restitution = .3f;
            // The ball drops Cat1 from what it collides with but keeps Cat2, so it still meets the
            // ground.
            ball.FixtureList[0].CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat1;
        }

        void Run(float seconds, float dt)
        {
            // Steps until the summed time reaches seconds; 6 s at 1/60 is about 360 steps.
            for (float t = 0; t < seconds; t += dt)
            {
                world.Step(dt);
            }
        }

        /// <summary>
        /// A 2 x 1 box 3 units above the ground that records its calls as "name:self:other".
        /// </summary>
        Fixture AddBox(List<string> calls, bool isSensor, bool accept)
        {
            Fixture box = FixtureFactory.CreateRectangle(world, 2f, 1f, 1f, new Vector2(0, 3));
            box.IsSensor = isSensor;
            box.CollisionCategories = CollisionCategory.Cat2;
            box.CollidesWith = CollisionCategory.Cat1;
            box.OnCollision = delegate(Fixture a, Fixture b, Contact c)
            {
                // Logs whether the first fixture is the box and whether the second belongs to the
                // ball.
                calls.Add("on:" + (a == box) + ":" + (b.Body == ball));
                // Returning false refuses the contact, so it gets no collision response.
                return accept;
            };
            box.OnSeparation = delegate(Fixture a, Fixture b)
            {
                calls.Add("off:" + (a == box) + ":" + (b.Body == ball));
            };
            return box;
        }

        [Fact]
        public void RollingBallComesToRestOnTheGroundAndKeepsItsContact()
        {
            // From y 2 the ball falls to rest at its radius, 0.13, above ground at y 0.
            ball.Position = new Vector2(0, 2);
            ball.LinearVelocity = new Vector2(5, 0);
            Run(6f, 1f / 60f);

            Assert.True(ball.LinearVelocity.Length() < .12f);
            Assert.NotNull(ball.ContactList);
            Assert.Equal(.13f, ball.Position.Y, 2);
            // Rolling to the right turns the ball clockwise.
            Assert.True(ball.Rotation < -1f);
        }

        [Theory]
        [InlineData(-10f, 3.07f)]
        [InlineData(-.5f, 0f)]
        public void OnlyAnImpactAboveOneMetrePerSecondBounces(float speed, float rebound)
        {
            // One step brings the ball into contact: -10 m/s plus a step of gravity is 10.25 m/s,
            // and restitution 0.3 gives about 3.07 up; at 0.5 m/s the bounce is dropped and
            // vertical speed is zero.
            ball.Position = new Vector2(0, .14f);
            ball.LinearVelocity = new Vector2(0, speed);
            world.Step(1f / 60f);

            Assert.Equal(rebound, ball.LinearVelocity.Y, 1);
        }

        [Fact]
        public void SensorReportsWithItselfFirstButLetsTheBallThrough()
        {
            List<string> calls = new List<string>();
            AddBox(calls, true, true);
            ball.Position = new Vector2(0, 5);
            Run(1f, 1f / 60f);

            // The box spans y 2.5 to 3.5, so a ball from y 5 passes through it to the ground, with
            // one begin and one end reported and the box as first fixture.
            Assert.Equal(new[] { "on:True:True", "off:True:True" }, calls);
            Assert.True(ball.Position.Y < 1f);
        }

        [Theory]
        [InlineData(true, 0)]
        [InlineData(false, 1)]
        public void FilteredOrRefusedContactGetsNoResponse(bool filtered, int callbacks)
        {
            List<string> calls = new List<string>();
            Fixture box = AddBox(calls, false, false);
            // Limiting the box to Cat2 filters the ball out before any callback; unfiltered,
            // OnCollision runs once and its false lets the ball fall through.
            if (filtered)
            {
                box.CollidesWith = CollisionCategory.Cat2;
            }
            ball.Position = new Vector2(0, 5);
            Run(1f, 1f / 60f);

            Assert.Equal(callbacks, calls.FindAll(s => s.StartsWith("on")).Count);
            Assert.True(ball.Position.Y < 1f);
        }

        [Fact]
        public void FullPowerShotIntoTheGroundDoesNotTunnel()
        {
            ball.Position = new Vector2(0, .13f);
            // A downward force of about 86.6 on a ball resting on the ground, stepped at the
            // coarser 1/30 s, must not carry it below the surface.
            ball.ApplyForce(new Vector2(0, -(float)Math.Sqrt(7500)));
            Run(1f, 1f / 30f);

            Assert.True(ball.Position.Y > .1f);
        }
    }
}
