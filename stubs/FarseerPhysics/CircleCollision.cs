// Part of the working replacement for the Farseer Physics engine, which no package serves.
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// Distances from a circle's centre to the parts of the shapes it can meet. A circle of
    /// radius r overlaps a part when the distance is below r; the normal points from the part
    /// towards the centre, the way the circle is pushed out.
    /// </summary>
    internal static class CircleCollision
    {
        /// <summary>
        /// Distance from point to target. A point on the target gets an upward normal.
        /// </summary>
        internal static float PointDistance(Vector2 point, Vector2 target, out Vector2 normal)
        {
            normal = point - target;
            float distance = normal.Length();
            normal = distance > 0f ? normal / distance : Vector2.UnitY;
            return distance;
        }

        /// <summary>
        /// Distance from point to the nearest point of the segment a-b. The game's height snapping
        /// can leave two equal points in a loop; such an edge is its first point.
        /// </summary>
        internal static float SegmentDistance(Vector2 point, Vector2 a, Vector2 b, out Vector2 normal)
        {
            Vector2 edge = b - a;
            float t = a == b ? 0f : MathHelper.Clamp(Vector2.Dot(point - a, edge) / edge.LengthSquared(), 0f, 1f);
            return PointDistance(point, a + edge * t, out normal);
        }

        /// <summary>
        /// Distance from point to the surface of the axis-aligned box; inside the box it is
        /// negative and the normal leads out through the nearest side.
        /// </summary>
        internal static float BoxDistance(Vector2 point, Vector2 center, Vector2 halfSize, out Vector2 normal)
        {
            Vector2 local = point - center;
            Vector2 closest = Vector2.Clamp(local, -halfSize, halfSize);
            if (closest != local)
            {
                return PointDistance(local, closest, out normal);
            }
            float insideX = halfSize.X - Math.Abs(local.X);
            float insideY = halfSize.Y - Math.Abs(local.Y);
            if (insideX < insideY)
            {
                normal = new Vector2(local.X < 0f ? -1f : 1f, 0f);
                return -insideX;
            }
            normal = new Vector2(0f, local.Y < 0f ? -1f : 1f);
            return -insideY;
        }
    }
}
