// Part of the working replacement for the Farseer Physics engine, which no package serves.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    /// <summary>
    /// An outline of points, in order.
    /// </summary>
    public class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }

        public Vertices(IEnumerable<Vector2> vertices)
            : base(vertices)
        {
        }
    }
}
