/*
 * Represents a view volume as six normalized planes and tests boxes and triangles against them.
 * The planes come from a combined view-projection matrix, from perspective or orthographic camera
 * parameters, or from eight corner points. Corners are recovered by intersecting three planes with
 * Cramer's rule, and several methods depend on that corner order: transformation, bounding boxes
 * and the face triangles. A transformed copy is built by moving the corners and rebuilding the
 * planes. Containment tests classify points against each plane in turn and treat the Back side as
 * outside.
 */
using System;
using System.Numerics;
using AlbeDor.Mathematics.Exceptions;
using AlbeDor.Mathematics;

namespace AlbeDor.Mathematics
{
    public readonly struct Frustum
    {
        /// <summary>
        /// GetPlane(int) reads these in the order near, far, left, right, top, bottom as indices 0
        /// to 5.
        /// </summary>
        private readonly Plane _near;
        private readonly Plane _far;
        private readonly Plane _left;
        private readonly Plane _right;
        private readonly Plane _top;
        private readonly Plane _bottom;

        // 从六个平面构造视锥体
        public Frustum(Plane near, Plane far, Plane left, Plane right, Plane top, Plane bottom)
        {
            _near = near;
            _far = far;
            _left = left;
            _right = right;
            _top = top;
            _bottom = bottom;
        }

        // 按索引获取视锥体的某个平面，方便遍历
        private Plane GetPlane(int index)
        {
            // An index outside 0 to 5 gives a default plane with a zero normal; the loops in this
            // type only pass 0 to 5.
            return index switch
            {
                0 => _near,
                1 => _far,
                2 => _left,
                3 => _right,
                4 => _top,
                5 => _bottom,
                _ => default,
            };
        }

        // 从视图-投影矩阵构造视锥体（常用于透视/正交投影）
        public Frustum(Matrix4x4 matrix)
        {
            // Each plane is a sum or difference of matrix columns. System.Numerics transforms row
            // vectors, so clip x, y, z and w are dot products with columns 1 to 4, and -w <= x
            // gives column 4 + column 1 for the left plane.
            _left.Normal.X = matrix.M14 + matrix.M11;
            _left.Normal.Y = matrix.M24 + matrix.M21;
            _left.Normal.Z = matrix.M34 + matrix.M31;
            _left.D = matrix.M44 + matrix.M41;
            // Normalize scales the normal and D by the same factor, so a point's plane value
            // becomes a true signed distance.
            _left = Plane.Normalize(_left);

            _right.Normal.X = matrix.M14 - matrix.M11;
            _right.Normal.Y = matrix.M24 - matrix.M21;
            _right.Normal.Z = matrix.M34 - matrix.M31;
            _right.D = matrix.M44 - matrix.M41;
            _right = Plane.Normalize(_right);

            _top.Normal.X = matrix.M14 - matrix.M12;
            _top.Normal.Y = matrix.M24 - matrix.M22;
            _top.Normal.Z = matrix.M34 - matrix.M32;
            _top.D = matrix.M44 - matrix.M42;
            _top = Plane.Normalize(_top);

            _bottom.Normal.X = matrix.M14 + matrix.M12;
            _bottom.Normal.Y = matrix.M24 + matrix.M22;
            _bottom.Normal.Z = matrix.M34 + matrix.M32;
            _bottom.D = matrix.M44 + matrix.M42;
            _bottom = Plane.Normalize(_bottom);

            // The near plane uses the third column alone, which matches a clip-space depth range
            // that starts at 0 rather than at -w.
            _near.Normal.X = matrix.M13;
            _near.Normal.Y = matrix.M23;
            _near.Normal.Z = matrix.M33;
            _near.D = matrix.M43;
            _near = Plane.Normalize(_near);

            _far.Normal.X = matrix.M14 - matrix.M13;
            _far.Normal.Y = matrix.M24 - matrix.M23;
            _far.Normal.Z = matrix.M34 - matrix.M33;
            _far.D = matrix.M44 - matrix.M43;
            _far = Plane.Normalize(_far);
        }

        // 从透视投影参数构造视锥体
        public static Frustum FromCameraPerspective(Vector3 cameraPos, Vector3 lookDir, Vector3 upDir, float fov,
            float zNear, float zFar, float aspect)
        {
            // 确保方向向量是归一化的
            lookDir = Vector3.Normalize(lookDir);
            upDir = Vector3.Normalize(upDir);
            var rightDir = Vector3.Normalize(Vector3.Cross(upDir, lookDir));

            // 计算近平面和远平面的半高和半宽
            float nearHeight = zNear * (float)Math.Tan(fov / 2);
            float farHeight = zFar * (float)Math.Tan(fov / 2);
            float nearWidth = nearHeight * aspect;
            float farWidth = farHeight * aspect;

            // 计算近平面中心和远平面中心
            Vector3 nc = cameraPos + lookDir * zNear;
            Vector3 fc = cameraPos + lookDir * zFar;

            // 计算近平面顶点
            Vector3 ntl = nc - upDir * nearHeight + rightDir * nearWidth;
            Vector3 ntr = nc + upDir * nearHeight + rightDir * nearWidth;
            Vector3 nbr = nc + upDir * nearHeight - rightDir * nearWidth;
            Vector3 nbl = nc - upDir * nearHeight - rightDir * nearWidth;

            // 计算远平面顶点
            Vector3 ftl = fc - upDir * farHeight + rightDir * farWidth;
            Vector3 ftr = fc + upDir * farHeight + rightDir * farWidth;
            Vector3 fbr = fc + upDir * farHeight - rightDir * farWidth;
            Vector3 fbl = fc - upDir * farHeight - rightDir * farWidth;

            // 构建平面
            Plane nearPlane = Plane.Normalize(Plane.CreateFromVertices(ntl, ntr, nbr));
            Plane farPlane = Plane.Normalize(Plane.CreateFromVertices(fbr, ftr, ftl));
            Plane leftPlane = Plane.Normalize(Plane.CreateFromVertices(nbl, nbr, fbr));
            Plane rightPlane = Plane.Normalize(Plane.CreateFromVertices(ftl, ftr, ntr));
            Plane topPlane = Plane.Normalize(Plane.CreateFromVertices(ntr, ftr, fbr));
            Plane bottomPlane = Plane.Normalize(Plane.CreateFromVertices(fbl, ftl, ntl));

            // up × look points to the viewer's left in this right-handed space, so the plane on the
            // rightDir side is the left one in the corner order of GetPoints.
            return new Frustum(nearPlane, farPlane, rightPlane, leftPlane, topPlane, bottomPlane);
        }

        // 从正交投影参数构造视锥体
        public static Frustum FromCameraOrtho(Vector3 cameraPos, Vector3 lookDir, Vector3 upDir,
            float width, float height, float zNear, float zFar)
        {
            lookDir = Vector3.Normalize(lookDir);
            upDir = Vector3.Normalize(upDir);
            Vector3 rightDir = Vector3.Normalize(Vector3.Cross(upDir, lookDir));

            // Near and far rectangles share the same half extents, so the four side planes are
            // parallel to lookDir.
            float nHeight = height / 2;
            float nWidth = width / 2;
            float fHeight = nHeight;
            float fWidth = nWidth;

            Vector3 nc = cameraPos + lookDir * zNear;
            Vector3 fc = cameraPos + lookDir * zFar;

            Vector3 ntl = nc - upDir * nHeight + rightDir * nWidth;
            Vector3 ntr = nc + upDir * nHeight + rightDir * nWidth;
            Vector3 nbr = nc + upDir * nHeight - rightDir * nWidth;
            Vector3 nbl = nc - upDir * nHeight - rightDir * nWidth;

            Vector3 ftl = fc - upDir * fHeight + rightDir * fWidth;
            Vector3 ftr = fc + upDir * fHeight + rightDir * fWidth;
            Vector3 fbr = fc + upDir * fHeight - rightDir * fWidth;
            Vector3 fbl = fc - upDir * fHeight - rightDir * fWidth;

            Plane nearPlane = Plane.Normalize(Plane.CreateFromVertices(ntl, ntr, nbr));
            Plane farPlane = Plane.Normalize(Plane.CreateFromVertices(fbr, ftr, ftl));
            Plane leftPlane = Plane.Normalize(Plane.CreateFromVertices(nbl, nbr, fbr));
            Plane rightPlane = Plane.Normalize(Plane.CreateFromVertices(ftl, ftr, ntr));
            Plane topPlane = Plane.Normalize(Plane.CreateFromVertices(ntr, ftr, fbr));
            Plane bottomPlane = Plane.Normalize(Plane.CreateFromVertices(fbl, ftl, ntl));

            // up × look points to the viewer's left in this right-handed space, so the plane on the
            // rightDir side is the left one in the corner order of GetPoints.
            return new Frustum(nearPlane, farPlane, rightPlane, leftPlane, topPlane, bottomPlane);
        }

        // 由 8 个顶点构建视锥体（内部使用）
        private Frustum(Vector3[] points)
        {
            // 点序与 GetPoints 一致
            _near = Plane.Normalize(Plane.CreateFromVertices(points[2], points[0], points[1]));
            _far = Plane.Normalize(Plane.CreateFromVertices(points[6], points[4], points[7]));
            _left = Plane.Normalize(Plane.CreateFromVertices(points[7], points[0], points[3]));
            _right = Plane.Normalize(Plane.CreateFromVertices(points[6], points[1], points[5]));
            _top = Plane.Normalize(Plane.CreateFromVertices(points[5], points[0], points[4]));
            _bottom = Plane.Normalize(Plane.CreateFromVertices(points[7], points[3], points[2]));
        }

        // 通过三个平面的交点获取视锥体的 8 个顶点
        private Vector3[] GetPoints()
        {
            // Indices 0 to 3 are the near corners and 4 to 7 the far corners. Both the private
            // point constructor and GetTriangles index into this array, so the order must stay as
            // it is. Intersect throws BadPlanesException if any triple is close to degenerate.
            return new Vector3[]
            {
                Intersect(_near, _left, _top),      // 近左上
                Intersect(_near, _right, _top),     // 近右上
                Intersect(_near, _right, _bottom),   // 近右下
                Intersect(_near, _left, _bottom),    // 近左下
                Intersect(_far, _left, _top),        // 远左上
                Intersect(_far, _right, _top),       // 远右上
                Intersect(_far, _right, _bottom),    // 远右下
                Intersect(_far, _left, _bottom),     // 远左下
            };
        }

        // 变换整个视锥体（如用于光源视锥体变换）
        public Frustum GetTransformedFrustum(Matrix4x4 transform)
        {
            // The corners are transformed rather than the planes, and the planes are rebuilt from
            // them, so any matrix that Vector3.Transform applies to points works, including
            // translation.
            Vector3[] points = GetPoints();
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = Vector3.Transform(points[i], transform);
            }
            return new Frustum(points);
        }

        // 根据法线和点构造平面（实用方法）
        private Plane GetPlane(Vector3 normal, Vector3 point)
        {
            // D is chosen so that the point lies on the plane: normal·point + D = 0.
            float d = -Vector3.Dot(normal, point);
            return new Plane(normal, d);
        }

        // 获取覆盖视锥体的最小轴对齐包围盒
        public BoundingBox GetBoundingBox()
        {
            return new BoundingBox(GetPoints());
        }

        // 计算包围盒相对于平面的 p/n 顶点（用于快速相交检测）
        private static void GetBoxToPlanePVertexNVertex(BoundingBox box, Vector3 planeNormal,
            out Vector3 p, out Vector3 n)
        {
            // p is the box corner furthest along the normal and n the corner furthest against it.
            // For normal (1,-2,0) and box (0,0,0)-(4,4,4), p = (4,0,4) and n = (0,4,0); a zero
            // component counts as positive.
            p = box.Minimum;
            if (planeNormal.X >= 0) p.X = box.Maximum.X;
            if (planeNormal.Y >= 0) p.Y = box.Maximum.Y;
            if (planeNormal.Z >= 0) p.Z = box.Maximum.Z;

            n = box.Maximum;
            if (planeNormal.X >= 0) n.X = box.Minimum.X;
            if (planeNormal.Y >= 0) n.Y = box.Minimum.Y;
            if (planeNormal.Z >= 0) n.Z = box.Minimum.Z;
        }

        // 判断包围盒与视锥体的相交关系
        public ContainmentType Contains(BoundingBox box)
        {
            // The result starts as Contains and can only weaken. If even p is Back, the whole box
            // is outside that plane and Disjoint returns at once. If only n is Back, the box
            // straddles the plane, which is recorded as Intersects while the later planes can
            // still prove Disjoint.
            var containmentType = ContainmentType.Contains;
            for (int i = 0; i < 6; i++)
            {
                Plane plane = GetPlane(i);

                GetBoxToPlanePVertexNVertex(box, plane.Normal, out Vector3 p, out Vector3 n);

                if (Utilities.Classify(plane, p) == PointToPlaneRelation.Back)
                {
                    return ContainmentType.Disjoint;
                }

                if (Utilities.Classify(plane, n) == PointToPlaneRelation.Back)
                {
                    containmentType = ContainmentType.Intersects;
                }
            }
            return containmentType;
        }

        // 判断三角形是否被视锥体完全包含
        public bool Contains(Triangle triangle)
        {
            // Because the frustum is convex, having all three vertices on or in front of every
            // plane keeps the whole triangle inside.
            for (int i = 0; i < 6; i++)
            {
                Plane plane = GetPlane(i);
                if (Utilities.Classify(plane, triangle.V1) == PointToPlaneRelation.Back)
                {
                    return false;
                }
                if (Utilities.Classify(plane, triangle.V2) == PointToPlaneRelation.Back)
                {
                    return false;
                }
                if (Utilities.Classify(plane, triangle.V3) == PointToPlaneRelation.Back)
                {
                    return false;
                }
            }

            return true;
        }

        // 判断三角形是否与视锥体相交
        public bool Intersects(Triangle triangle)
        {
            // A triangle that is fully inside crosses no face, so it is checked first. Otherwise,
            // overlap with any of the 12 face triangles means the triangle crosses the boundary.
            if (Contains(triangle))
            {
                return true;
            }

            return Intersects(triangle, GetTriangles());
        }

        // 检查三角形是否与视锥体生成的 12 个三角形中的任意一个相交（用于剔除）
        private static bool Intersects(Triangle triangle, Triangle[] frustumTriangles)
        {
            foreach (var frustumTriangle in frustumTriangles)
            {
                // The loop returns at the first face triangle that overlaps, so later faces go
                // untested.
                if (TriTriOverlap.TriTriIntersect(triangle.V1, triangle.V2, triangle.V3,
                    frustumTriangle.V1, frustumTriangle.V2, frustumTriangle.V3))
                {
                    return true;
                }
            }
            return false;
        }

        // 获取视锥体的 12 个三角形（每个面 2 个三角形，用于相交检测）
        private Triangle[] GetTriangles()
        {
            Vector3[] points = GetPoints();
            // Each face is split along a diagonal into two triangles, in the order near, far,
            // left, right, top, bottom. The first triangle of each pair reuses the vertex triple
            // of that face's plane in the private constructor.
            return new Triangle[12]
            {
                new Triangle(points[2], points[0], points[1]),
                new Triangle(points[2], points[3], points[0]),
                new Triangle(points[6], points[4], points[7]),
                new Triangle(points[6], points[5], points[4]),
                new Triangle(points[7], points[0], points[3]),
                new Triangle(points[7], points[4], points[0]),
                new Triangle(points[6], points[1], points[5]),
                new Triangle(points[6], points[2], points[1]),
                new Triangle(points[5], points[0], points[4]),
                new Triangle(points[5], points[1], points[0]),
                new Triangle(points[7], points[3], points[2]),
                new Triangle(points[7], points[2], points[6])
            };
        }

        // 求解三个平面的交点
        private static Vector3 Intersect(Plane p1, Plane p2, Plane p3)
        {
            // The corner solves n1·x = -D1, n2·x = -D2 and n3·x = -D3 by Cramer's rule. Each
            // coordinate is the determinant with that column replaced by the -D values, divided by
            // the determinant of the normals.
            float det = LinearPartDeterminant(MakeMainMatrix(p1, p2, p3));

            // A near-zero determinant means the normals are close to linearly dependent, so the
            // planes share no single point.
            if (Math.Abs(det) < Utilities.Epsilon)
            {
                throw new BadPlanesException();
            }

            float x = LinearPartDeterminant(MakeMinor1Matrix(p1, p2, p3)) / det;
            float y = LinearPartDeterminant(MakeMinor2Matrix(p1, p2, p3)) / det;
            float z = LinearPartDeterminant(MakeMinor3Matrix(p1, p2, p3)) / det;

            return new Vector3(x, y, z);
        }

        // 计算 3x3 矩阵的行列式（线性部分）
        private static float LinearPartDeterminant(Matrix4x4 m)
        {
            // Only the upper-left 3x3 block is read; the fourth row and column, left at identity,
            // play no part.
            return m.M11 * m.M22 * m.M33 - m.M11 * m.M23 * m.M32 -
                m.M12 * m.M21 * m.M33 + m.M12 * m.M23 * m.M31 +
                m.M13 * m.M21 * m.M32 - m.M13 * m.M22 * m.M31;
        }

        // 构建主矩阵（平面法线构成的 3x3 矩阵）
        private static Matrix4x4 MakeMainMatrix(Plane p1, Plane p2, Plane p3)
        {
            float a1 = p1.Normal.X, b1 = p1.Normal.Y, c1 = p1.Normal.Z;
            float a2 = p2.Normal.X, b2 = p2.Normal.Y, c2 = p2.Normal.Z;
            float a3 = p3.Normal.X, b3 = p3.Normal.Y, c3 = p3.Normal.Z;

            Matrix4x4 mainMatrix = Matrix4x4.Identity;
            mainMatrix.M11 = a1; mainMatrix.M12 = b1; mainMatrix.M13 = c1;
            mainMatrix.M21 = a2; mainMatrix.M22 = b2; mainMatrix.M23 = c2;
            mainMatrix.M31 = a3; mainMatrix.M32 = b3; mainMatrix.M33 = c3;
            return mainMatrix;
        }

        // 构建子矩阵（用于求解 x 坐标的 Cramer 法则）
        private static Matrix4x4 MakeMinor1Matrix(Plane p1, Plane p2, Plane p3)
        {
            // Column 1, for x, holds -D, and columns 2 and 3 keep the y and z normal components.
            float a1 = p1.Normal.Y, b1 = p1.Normal.Z, d1 = -p1.D;
            float a2 = p2.Normal.Y, b2 = p2.Normal.Z, d2 = -p2.D;
            float a3 = p3.Normal.Y, b3 = p3.Normal.Z, d3 = -p3.D;

            Matrix4x4 result = Matrix4x4.Identity;
            result.M11 = d1; result.M12 = a1; result.M13 = b1;
            result.M21 = d2; result.M22 = a2; result.M23 = b2;
            result.M31 = d3; result.M32 = a3; result.M33 = b3;
            return result;
        }

        // 构建子矩阵（用于求解 y 坐标的 Cramer 法则）
        private static Matrix4x4 MakeMinor2Matrix(Plane p1, Plane p2, Plane p3)
        {
            // Column 2, for y, holds -D between the x and z normal components.
            float a1 = p1.Normal.X, b1 = p1.Normal.Z, d1 = -p1.D;
            float a2 = p2.Normal.X, b2 = p2.Normal.Z, d2 = -p2.D;
            float a3 = p3.Normal.X, b3 = p3.Normal.Z, d3 = -p3.D;

            Matrix4x4 result = Matrix4x4.Identity;
            result.M11 = a1; result.M12 = d1; result.M13 = b1;
            result.M21 = a2; result.M22 = d2; result.M23 = b2;
            result.M31 = a3; result.M32 = d3; result.M33 = b3;
            return result;
        }

        // 构建子矩阵（用于求解 z 坐标的 Cramer 法则）
        private static Matrix4x4 MakeMinor3Matrix(Plane p1, Plane p2, Plane p3)
        {
            // Column 3, for z, holds -D after the x and y normal components.
            float a1 = p1.Normal.X, b1 = p1.Normal.Y, d1 = -p1.D;
            float a2 = p2.Normal.X, b2 = p2.Normal.Y, d2 = -p2.D;
            float a3 = p3.Normal.X, b3 = p3.Normal.Y, d3 = -p3.D;

            Matrix4x4 result = Matrix4x4.Identity;
            result.M11 = a1; result.M12 = b1; result.M13 = d1;
            result.M21 = a2; result.M22 = b2; result.M23 = d2;
            result.M31 = a3; result.M32 = b3; result.M33 = d3;
            return result;
        }
    }
}
