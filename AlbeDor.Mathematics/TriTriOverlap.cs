using System;
using System.Numerics;

namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Triangle–triangle overlap test after Tomas Möller, "A Fast Triangle-Triangle Intersection
    /// Test" (1997): each triangle is tested against the other's plane, then the two intervals
    /// where the triangles cut the planes' common line are compared; coplanar triangles are tested
    /// edge against edge in 2D. Touching counts as overlapping.
    /// </summary>
    public static class TriTriOverlap
    {
        public static bool TriTriIntersect(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 u0, Vector3 u1, Vector3 u2)
        {
            // Plane of the first triangle: n1·x + d1 = 0.
            var n1 = Vector3.Cross(v1 - v0, v2 - v0);
            float d1 = -Vector3.Dot(n1, v0);

            // Signed distances of the second triangle's vertices to that plane; values near zero
            // count as on it, which keeps the test robust for touching triangles.
            float du0 = SnapToZero(Vector3.Dot(n1, u0) + d1);
            float du1 = SnapToZero(Vector3.Dot(n1, u1) + d1);
            float du2 = SnapToZero(Vector3.Dot(n1, u2) + d1);
            float du0du1 = du0 * du1;
            float du0du2 = du0 * du2;

            // All on one side, none on the plane: no overlap.
            if (du0du1 > 0f && du0du2 > 0f)
            {
                return false;
            }

            // Plane of the second triangle: n2·x + d2 = 0.
            var n2 = Vector3.Cross(u1 - u0, u2 - u0);
            float d2 = -Vector3.Dot(n2, u0);

            float dv0 = SnapToZero(Vector3.Dot(n2, v0) + d2);
            float dv1 = SnapToZero(Vector3.Dot(n2, v1) + d2);
            float dv2 = SnapToZero(Vector3.Dot(n2, v2) + d2);
            float dv0dv1 = dv0 * dv1;
            float dv0dv2 = dv0 * dv2;

            if (dv0dv1 > 0f && dv0dv2 > 0f)
            {
                return false;
            }

            // Direction of the line where the planes meet; projecting onto its largest axis gives
            // the same interval order with less work.
            var direction = Vector3.Cross(n1, n2);
            int index = LargestAxis(direction);

            float vp0 = v0[index], vp1 = v1[index], vp2 = v2[index];
            float up0 = u0[index], up1 = u1[index], up2 = u2[index];

            // Interval of the first triangle on the line.
            if (!ComputeInterval(vp0, vp1, vp2, dv0, dv1, dv2, dv0dv1, dv0dv2, out float a0, out float a1))
            {
                return CoplanarTriTri(n1, v0, v1, v2, u0, u1, u2);
            }

            // Interval of the second triangle on the line.
            if (!ComputeInterval(up0, up1, up2, du0, du1, du2, du0du1, du0du2, out float b0, out float b1))
            {
                return CoplanarTriTri(n1, v0, v1, v2, u0, u1, u2);
            }

            if (a0 > a1) (a0, a1) = (a1, a0);
            if (b0 > b1) (b0, b1) = (b1, b0);

            return !(a1 < b0 || b1 < a0);
        }

        private static float SnapToZero(float value)
        {
            return MathF.Abs(value) < Utilities.Epsilon ? 0f : value;
        }

        private static int LargestAxis(Vector3 v)
        {
            float x = MathF.Abs(v.X), y = MathF.Abs(v.Y), z = MathF.Abs(v.Z);
            if (x >= y && x >= z) return 0;
            return y >= z ? 1 : 2;
        }

        /// <summary>
        /// Where the triangle's edges cross the other plane, as positions on the common line. The
        /// vertex alone on its side of the plane is the apex of both crossing edges. False when
        /// all three distances are zero: the triangles are coplanar.
        /// </summary>
        private static bool ComputeInterval(float vv0, float vv1, float vv2, float d0, float d1, float d2,
            float d0d1, float d0d2, out float isect0, out float isect1)
        {
            if (d0d1 > 0f)
            {
                // d0 and d1 on the same side, d2 on the other (or on the plane).
                Isect(vv2, vv0, vv1, d2, d0, d1, out isect0, out isect1);
            }
            else if (d0d2 > 0f)
            {
                Isect(vv1, vv0, vv2, d1, d0, d2, out isect0, out isect1);
            }
            else if (d1 * d2 > 0f || d0 != 0f)
            {
                Isect(vv0, vv1, vv2, d0, d1, d2, out isect0, out isect1);
            }
            else if (d1 != 0f)
            {
                Isect(vv1, vv0, vv2, d1, d0, d2, out isect0, out isect1);
            }
            else if (d2 != 0f)
            {
                Isect(vv2, vv0, vv1, d2, d0, d1, out isect0, out isect1);
            }
            else
            {
                isect0 = isect1 = 0f;
                return false;
            }
            return true;
        }

        private static void Isect(float vv0, float vv1, float vv2, float d0, float d1, float d2,
            out float isect0, out float isect1)
        {
            isect0 = vv0 + (vv1 - vv0) * d0 / (d0 - d1);
            isect1 = vv0 + (vv2 - vv0) * d0 / (d0 - d2);
        }

        /// <summary>
        /// Both triangles lie in one plane: they are projected onto the axis plane where they
        /// show largest, then they overlap when an edge of one crosses an edge of the other, or
        /// when one holds a vertex of the other.
        /// </summary>
        private static bool CoplanarTriTri(Vector3 n, Vector3 v0, Vector3 v1, Vector3 v2,
            Vector3 u0, Vector3 u1, Vector3 u2)
        {
            int i0, i1;
            float ax = MathF.Abs(n.X), ay = MathF.Abs(n.Y), az = MathF.Abs(n.Z);
            if (ax > ay)
            {
                if (ax > az) { i0 = 1; i1 = 2; }
                else { i0 = 0; i1 = 1; }
            }
            else
            {
                if (az > ay) { i0 = 0; i1 = 1; }
                else { i0 = 0; i1 = 2; }
            }

            var a0 = new Vector2(v0[i0], v0[i1]);
            var a1 = new Vector2(v1[i0], v1[i1]);
            var a2 = new Vector2(v2[i0], v2[i1]);
            var b0 = new Vector2(u0[i0], u0[i1]);
            var b1 = new Vector2(u1[i0], u1[i1]);
            var b2 = new Vector2(u2[i0], u2[i1]);

            if (EdgeAgainstTriEdges(a0, a1, b0, b1, b2)) return true;
            if (EdgeAgainstTriEdges(a1, a2, b0, b1, b2)) return true;
            if (EdgeAgainstTriEdges(a2, a0, b0, b1, b2)) return true;

            // No edges cross: one triangle may lie wholly inside the other.
            if (PointInTri(a0, b0, b1, b2)) return true;
            if (PointInTri(b0, a0, a1, a2)) return true;

            return false;
        }

        private static bool EdgeAgainstTriEdges(Vector2 v0, Vector2 v1, Vector2 u0, Vector2 u1, Vector2 u2)
        {
            var a = v1 - v0;
            return EdgeEdgeTest(v0, a, u0, u1) || EdgeEdgeTest(v0, a, u1, u2) || EdgeEdgeTest(v0, a, u2, u0);
        }

        /// <summary>
        /// Whether the segment from v0 along a crosses the segment u0–u1.
        /// </summary>
        private static bool EdgeEdgeTest(Vector2 v0, Vector2 a, Vector2 u0, Vector2 u1)
        {
            var b = u0 - u1;
            var c = v0 - u0;
            float f = a.Y * b.X - a.X * b.Y;
            float d = b.Y * c.X - b.X * c.Y;
            if ((f > 0f && d >= 0f && d <= f) || (f < 0f && d <= 0f && d >= f))
            {
                float e = a.X * c.Y - a.Y * c.X;
                if (f > 0f)
                {
                    if (e >= 0f && e <= f) return true;
                }
                else
                {
                    if (e <= 0f && e >= f) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether p lies inside the triangle u0, u1, u2: on the same side of all three edges.
        /// </summary>
        private static bool PointInTri(Vector2 p, Vector2 u0, Vector2 u1, Vector2 u2)
        {
            float d0 = EdgeSide(p, u0, u1);
            float d1 = EdgeSide(p, u1, u2);
            float d2 = EdgeSide(p, u2, u0);
            return d0 * d1 > 0f && d0 * d2 > 0f;
        }

        private static float EdgeSide(Vector2 p, Vector2 from, Vector2 to)
        {
            float a = to.Y - from.Y;
            float b = -(to.X - from.X);
            float c = -a * from.X - b * from.Y;
            return a * p.X + b * p.Y + c;
        }
    }
}
