/*
 * Geometry and color helpers for System.Numerics types. Plane helpers build a plane from a point
 * and normal, project points onto it and classify points against it within Epsilon, and Bisects
 * builds on that classification. BoxIntersectsSphere relies on the private Clamp and
 * DistanceSquared helpers. Unproject turns screen coordinates into normalized device coordinates,
 * then passes them through the inverted matrix with the private TransformCoordinate. The two color
 * methods share one hue-sector scheme and differ only in how chroma and the offset m are derived.
 */
using System;
using System.Numerics;

namespace AlbeDor.Mathematics
{
    public static class Utilities
    {
        /// <summary>
        /// Tolerance below which a plane-side distance counts as zero, and a plane normal's squared
        /// length counts as degenerate.
        /// </summary>
        public const float Epsilon = 1e-06f;
        /// <summary>
        /// Projects a onto b as (a·b / |b|²)·b; a zero-length b gives 0/0, so every component is
        /// NaN.
        /// </summary>
        public static Vector3 Project(Vector3 a, Vector3 b)
        {
            var dot = Vector3.Dot(a, b);
            var bLengthSquared = b.Length() * b.Length();
            return (dot / bLengthSquared) * b;
        }
        /// <summary>
        /// Returns only the offset along direction, without adding origin back. Example: point
        /// (3,4,0), origin zero, direction (2,0,0) gives 6 / 4 * 2 = (3,0,0). The normal need not
        /// be unit length.
        /// </summary>
        public static Vector3 Project(Vector3 point, Vector3 origin, Vector3 direction)
        {
            return direction * Vector3.Dot(point - origin, direction) / Vector3.Dot(direction, direction);
        }

        /// <summary>
        /// Moves the point along the normal by its signed plane distance. Example: normal (0,0,2),
        /// D = -4 (the plane z = 2), point (1,1,5): t = (10 - 4) / 4 = 1.5, so the result is
        /// (1,1,5) - (0,0,3) = (1,1,2).
        /// </summary>
        public static Vector3 Project(Vector3 point, Plane plane)
        {
            float lengthSquared = Vector3.Dot(plane.Normal, plane.Normal);
            // A near-zero normal defines no plane, so the origin is returned instead of dividing
            // by zero.
            if (Math.Abs(lengthSquared) < Epsilon)
            {
                return Vector3.Zero;
            }
            float t = (Vector3.Dot(plane.Normal, point) + plane.D) / lengthSquared;

            return point - plane.Normal * t;
        }
        public static Plane CreatePlaneFromPointAndNormal(Vector3 point, Vector3 normal)
        {
            // Chooses d so that normal·point + d = 0, which places the given point on the plane.
            var d = -Vector3.Dot(normal, point);
            return new Plane(normal, d);
        }
        public static PointToPlaneRelation Classify(this Plane plane, Vector3 point)
        {
            // Signed distance, scaled by the normal's length when the normal is not unit; values
            // within ±Epsilon count as on the plane.
            float distance = Vector3.Dot(plane.Normal, point) + plane.D;
            if (distance < -Epsilon)
            {
                return PointToPlaneRelation.Back;
            }
            if (distance > Epsilon)
            {
                return PointToPlaneRelation.Front;
            }
            return PointToPlaneRelation.Shared;
        }
        /// <summary>
        /// True unless all three vertices lie strictly on the same side; a triangle touching the
        /// plane at any vertex (Shared) counts as bisected.
        /// </summary>
        public static bool Bisects(this Plane plane, Triangle triangle)
        {
            // Each check calls Classify again for every vertex, and && stops at the first vertex
            // that fails.
            if (plane.Classify(triangle.V1) == PointToPlaneRelation.Back
                && plane.Classify(triangle.V2) == PointToPlaneRelation.Back
                && plane.Classify(triangle.V3) == PointToPlaneRelation.Back)
            {
                return false;
            }
            if (plane.Classify(triangle.V1) == PointToPlaneRelation.Front
                && plane.Classify(triangle.V2) == PointToPlaneRelation.Front
                && plane.Classify(triangle.V3) == PointToPlaneRelation.Front)
            {
                return false;
            }
            return true;
        }
        private static float DistanceSquared(Vector3 value1, Vector3 value2)
        {
            float dx = value1.X - value2.X;
            float dy = value1.Y - value2.Y;
            float dz = value1.Z - value2.Z;
            return (dx * dx) + (dy * dy) + (dz * dz);
        }
        /// <summary>
        /// Applies max before min, so when a min component exceeds max the min value wins.
        /// </summary>
        private static Vector3 Clamp(Vector3 value, Vector3 min, Vector3 max)
        {
            float x = value.X;
            x = (x > max.X) ? max.X : x;
            x = (x < min.X) ? min.X : x;
            float y = value.Y;
            y = (y > max.Y) ? max.Y : y;
            y = (y < min.Y) ? min.Y : y;
            float z = value.Z;
            z = (z > max.Z) ? max.Z : z;
            z = (z < min.Z) ? min.Z : z;
            return new Vector3(x, y, z);
        }
        public static bool BoxIntersectsSphere(BoundingBox box, BoundingSphere sphere)
        {
            // Clamping the center into the box gives the box point nearest to it. Example: box
            // (0,0,0)-(1,1,1), center (2,0.5,0.5) and radius 1 give (1,0.5,0.5) and distance² 1 ≤
            // 1, so touching counts as intersecting.
            var closestPoint = Clamp(sphere.Center, box.Minimum, box.Maximum);
            float distanceSquared = DistanceSquared(sphere.Center, closestPoint);
            return distanceSquared <= sphere.Radius * sphere.Radius;
        }
        public static Vector3 Unproject(ref Vector3 vector, float x, float y, float width, float height, float minZ, float maxZ, ref Matrix4x4 worldViewProjection)
        {
            var result = new Vector3();
            Matrix4x4 matrix;
            Matrix4x4.Invert(worldViewProjection, out matrix);
            // Maps the viewport range [x, x+width] to [-1, 1]; for example, with x = 0 and width =
            // 800, 400 maps to 0.
            result.X = (((vector.X - x) / width) * 2f) - 1f;
            // Negated, so y grows upward in device coordinates while it grows downward in the
            // viewport.
            result.Y = -((((vector.Y - y) / height) * 2f) - 1f);
            // Rescales depth from [minZ, maxZ] to [0, 1]; equal bounds divide by zero.
            result.Z = (vector.Z - minZ) / (maxZ - minZ);
            return TransformCoordinate(ref result, ref matrix);
        }
        /// <summary>
        /// Treats the coordinate as a row vector (x, y, z, 1) times the matrix, then divides by the
        /// resulting w for the perspective step; w = 0 yields infinities.
        /// </summary>
        private static Vector3 TransformCoordinate(ref Vector3 coordinate, ref Matrix4x4 transform)
        {
            var x = ((coordinate.X * transform.M11) + (coordinate.Y * transform.M21)) + (coordinate.Z * transform.M31) + transform.M41;
            var y = ((coordinate.X * transform.M12) + (coordinate.Y * transform.M22)) + (coordinate.Z * transform.M32) + transform.M42;
            var z = ((coordinate.X * transform.M13) + (coordinate.Y * transform.M23)) + (coordinate.Z * transform.M33) + transform.M43;
            var inverseW = 1f / (((coordinate.X * transform.M14) + (coordinate.Y * transform.M24)) + (coordinate.Z * transform.M34) + transform.M44);
            return new Vector3(x * inverseW, y * inverseW, z * inverseW);
        }

        public static System.Numerics.Plane GetPlane(Vector3 normal, Vector3 point)
        {
            var d = -Vector3.Dot(normal, point);
            return new System.Numerics.Plane(normal, d);
        }

        public static void HSL2RGB(byte h, byte s, byte l, out byte r, out byte g, out byte b)
        {
            // Byte hue scaled to degrees; h = 255 gives exactly 360, which no sector below
            // matches, so the result is grey at level m.
            float H = 360f * h / 255;
            float S = s / 255f;
            float L = l / 255f;

            // C is the chroma, x the middle component of the hue sector, and m the offset added to
            // all three channels. With s = 0, C is 0 and every channel is L·255, so l = 255 gives
            // white.
            float C = (1 - Math.Abs(2 * L - 1)) * S;
            float x = C * (1 - Math.Abs(H / 60 % 2 - 1));
            float m = L - C / 2;

            Vector3 rgb;
            if (H >= 0 && H < 60)
            {
                rgb = new Vector3(C, x, 0);
            }
            else if (H >= 60 && H < 120)
            {
                rgb = new Vector3(x, C, 0);
            }
            else if (H >= 120 && H < 180)
            {
                rgb = new Vector3(0, C, x);
            }
            else if (H >= 180 && H < 240)
            {
                rgb = new Vector3(0, x, C);
            }
            else if (H >= 240 && H < 300)
            {
                rgb = new Vector3(x, 0, C);
            }
            else if (H >= 300 && H < 360)
            {
                rgb = new Vector3(C, 0, x);
            }
            else
            {
                rgb = Vector3.Zero;
            }

            // The byte casts truncate rather than round.
            r = (byte)((rgb.X + m) * 255);
            g = (byte)((rgb.Y + m) * 255);
            b = (byte)((rgb.Z + m) * 255);

        }

        public static void HSV2RGB(byte h, byte s, byte v, out byte r, out byte g, out byte b)
        {
            float H = 360f * h / 255;
            float S = s / 255f;
            float V = v / 255f;
            // Unlike HSL, chroma is V·S and m = V - C. Example: h = 0, s = 255, v = 255 gives C =
            // 1, x = 0 and m = 0, so the result is (255, 0, 0).
            float C = V * S;

            float x = C * (1 - Math.Abs(H / 60 % 2 - 1));
            float m = V - C;

            Vector3 rgb;
            if (H >= 0 && H < 60)
            {
                rgb = new Vector3(C, x, 0);
            }
            else if (H >= 60 && H < 120)
            {
                rgb = new Vector3(x, C, 0);
            }
            else if (H >= 120 && H < 180)
            {
                rgb = new Vector3(0, C, x);
            }
            else if (H >= 180 && H < 240)
            {
                rgb = new Vector3(0, x, C);
            }
            else if (H >= 240 && H < 300)
            {
                rgb = new Vector3(x, 0, C);
            }
            else if (H >= 300 && H < 360)
            {
                rgb = new Vector3(C, 0, x);
            }
            else
            {
                rgb = Vector3.Zero;
            }

            r = (byte)((rgb.X + m) * 255);
            g = (byte)((rgb.Y + m) * 255);
            b = (byte)((rgb.Z + m) * 255);

        }

    }
}
