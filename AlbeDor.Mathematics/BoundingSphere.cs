using System;
using System.Numerics;

namespace AlbeDor.Mathematics
{
    public struct BoundingSphere
    {
        public Vector3 Center;

        public float Radius;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoundingSphere"/> struct.
        /// </summary>
        /// <param name="center">The center.</param>
        /// <param name="radius">The radius.</param>
        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>
        /// Determines whether the current objects intersects with the specified box.
        /// </summary>
        /// <param name="box">The BoundingBox to test for intersection.</param>
        public bool Intersects(BoundingBox box)
        {
            // Overlap is decided entirely by Utilities.BoxIntersectsSphere.
            return Utilities.BoxIntersectsSphere(box, this);
        }

        /// <summary>
        /// Calculates the distance from the sphere surface to a point, or zero if the point lies inside.
        /// </summary>
        public float DistanceFrom(Vector3 point)
        {
            // The centre distance minus the radius, clamped at zero. For example, centre (0,0,0)
            // with radius 2 and point (3,4,0) gives 5 - 2 = 3, while any point within the radius
            // gives 0.
            return Math.Max((this.Center - point).Length() - this.Radius, 0f);
        }
    }
}
