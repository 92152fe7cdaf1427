using System;
using System.Numerics;

namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Intersection tests between rays, planes, triangles and boxes. Rays hit only forward, at a
    /// distance of zero or more along Direction.
    /// </summary>
    public static class Collision
    {
        /// <summary>
        /// On a hit, point is where the ray meets the plane; on a miss (ray parallel to the plane
        /// or pointing away from it) point keeps its value.
        /// </summary>
        public static bool RayIntersectsPlane(Ray ray, Plane plane, ref Vector3 point)
        {
            if (!RayIntersectsPlane(in ray, in plane, out float distance))
            {
                return false;
            }
            point = ray.Position + ray.Direction * distance;
            return true;
        }

        /// <summary>
        /// As the ref form, but a miss sets point to zero.
        /// </summary>
        public static bool RayIntersectsPlane(in Ray ray, in Plane plane, out Vector3 point)
        {
            point = Vector3.Zero;
            return RayIntersectsPlane(ray, plane, ref point);
        }

        private static bool RayIntersectsPlane(in Ray ray, in Plane plane, out float distance)
        {
            distance = 0f;
            float direction = Vector3.Dot(plane.Normal, ray.Direction);
            if (MathF.Abs(direction) < Utilities.Epsilon)
            {
                return false;
            }
            float t = -(Vector3.Dot(plane.Normal, ray.Position) + plane.D) / direction;
            if (t < 0f)
            {
                return false;
            }
            distance = t;
            return true;
        }

        /// <summary>
        /// Two-sided test (Möller–Trumbore). On a hit, distance is the parameter along Direction
        /// (a length when Direction is a unit vector); on a miss it keeps its value.
        /// </summary>
        public static bool RayIntersectsTriangle(Ray ray, Vector3 vertex1, Vector3 vertex2, Vector3 vertex3, ref float distance)
        {
            var edge1 = vertex2 - vertex1;
            var edge2 = vertex3 - vertex1;
            var p = Vector3.Cross(ray.Direction, edge2);
            float det = Vector3.Dot(edge1, p);
            // A ray in the triangle's plane, or a degenerate triangle, has no single hit.
            if (MathF.Abs(det) < Utilities.Epsilon * Utilities.Epsilon)
            {
                return false;
            }
            float invDet = 1f / det;
            var s = ray.Position - vertex1;
            float u = Vector3.Dot(s, p) * invDet;
            if (u < 0f || u > 1f)
            {
                return false;
            }
            var q = Vector3.Cross(s, edge1);
            float v = Vector3.Dot(ray.Direction, q) * invDet;
            if (v < 0f || u + v > 1f)
            {
                return false;
            }
            float t = Vector3.Dot(edge2, q) * invDet;
            if (t < 0f)
            {
                return false;
            }
            distance = t;
            return true;
        }

        /// <summary>
        /// As the ref form, but a miss sets distance to zero.
        /// </summary>
        public static bool RayIntersectsTriangle(in Ray ray, in Vector3 vertex1, in Vector3 vertex2, in Vector3 vertex3, out float distance)
        {
            distance = 0f;
            return RayIntersectsTriangle(ray, vertex1, vertex2, vertex3, ref distance);
        }

        public static bool RayIntersectsBox(in Ray ray, in BoundingBox box)
        {
            return RayIntersectsBox(in ray, in box, out float _);
        }

        /// <summary>
        /// On a hit, point is where the ray enters the box, or the ray's own position when it
        /// starts inside; on a miss point keeps its value.
        /// </summary>
        public static bool RayIntersectsBox(in Ray ray, in BoundingBox box, ref Vector3 point)
        {
            if (!RayIntersectsBox(in ray, in box, out float distance))
            {
                return false;
            }
            point = ray.Position + ray.Direction * distance;
            return true;
        }

        private static bool RayIntersectsBox(in Ray ray, in BoundingBox box, out float distance)
        {
            // Slab test: the entry and exit parameters of the three axis slabs must overlap.
            distance = 0f;
            float tMin = 0f;
            float tMax = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float position = ray.Position[axis];
                float direction = ray.Direction[axis];
                float min = box.Minimum[axis];
                float max = box.Maximum[axis];
                if (MathF.Abs(direction) < Utilities.Epsilon)
                {
                    if (position < min || position > max)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min - position) / direction;
                float t2 = (max - position) / direction;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                tMin = MathF.Max(tMin, t1);
                tMax = MathF.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            distance = tMin;
            return true;
        }

        /// <summary>
        /// How box1 holds box2: Contains when box2 lies wholly inside box1 (touching faces
        /// included), Disjoint when they share no point, otherwise Intersects.
        /// </summary>
        public static ContainmentType BoxContainsBox(in BoundingBox box1, in BoundingBox box2)
        {
            if (box1.Maximum.X < box2.Minimum.X || box1.Minimum.X > box2.Maximum.X ||
                box1.Maximum.Y < box2.Minimum.Y || box1.Minimum.Y > box2.Maximum.Y ||
                box1.Maximum.Z < box2.Minimum.Z || box1.Minimum.Z > box2.Maximum.Z)
            {
                return ContainmentType.Disjoint;
            }
            return box1.Contains(box2) ? ContainmentType.Contains : ContainmentType.Intersects;
        }
    }
}
