// Part of the working replacement for the Farseer Physics engine, which no package serves.
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    /// <summary>
    /// The outline of a fixture, in its body's coordinates. Bodies holding shapes other than
    /// circles are static and never turn, so a shape is placed by its body's position alone.
    /// </summary>
    public abstract class Shape
    {
        internal float Density = 1f;

        internal virtual float Area
        {
            get { return 0f; }
        }

        /// <summary>
        /// The number of parts tested one by one against a circle (edges of a loop).
        /// </summary>
        internal virtual int ChildCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Distance from point to the surface of one part of the shape (negative inside it),
        /// with the unit normal from the surface towards the point.
        /// </summary>
        internal abstract float Distance(int child, Vector2 position, Vector2 point, out Vector2 normal);
    }

    /// <summary>
    /// A solid circle centred on its body, density 1.
    /// </summary>
    public class CircleShape : Shape
    {
        internal float Radius;

        public CircleShape(float radius)
        {
            Radius = radius;
        }

        internal override float Area
        {
            get { return MathHelper.Pi * Radius * Radius; }
        }

        internal override float Distance(int child, Vector2 position, Vector2 point, out Vector2 normal)
        {
            return CircleCollision.PointDistance(point, position, out normal) - Radius;
        }
    }

    /// <summary>
    /// A closed chain of edges through the vertices, the last joined back to the first. Both sides
    /// of an edge are hard; it has no area.
    /// </summary>
    public class LoopShape : Shape
    {
        internal Vertices Vertices;

        public LoopShape(Vertices vertices)
        {
            Vertices = vertices;
        }

        internal override int ChildCount
        {
            get { return Vertices.Count; }
        }

        internal override float Distance(int child, Vector2 position, Vector2 point, out Vector2 normal)
        {
            return CircleCollision.SegmentDistance(point, position + Vertices[child],
                position + Vertices[(child + 1) % Vertices.Count], out normal);
        }
    }

    /// <summary>
    /// An axis-aligned box centred on its body, as FixtureFactory.CreateRectangle makes it.
    /// </summary>
    internal class RectangleShape : Shape
    {
        Vector2 halfSize;

        internal RectangleShape(float width, float height, float density)
        {
            halfSize = new Vector2(Math.Abs(width), Math.Abs(height)) / 2f;
            Density = density;
        }

        internal override float Area
        {
            get { return 4f * halfSize.X * halfSize.Y; }
        }

        internal override float Distance(int child, Vector2 position, Vector2 point, out Vector2 normal)
        {
            return CircleCollision.BoxDistance(point, position, halfSize, out normal);
        }
    }
}
