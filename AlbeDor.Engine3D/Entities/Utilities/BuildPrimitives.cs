/*
 * Generates flat vertex arrays for debug and gizmo geometry. Every vertex is appended to a
 * List<float> as eight floats: position x, y, z with w fixed at 1, then color r, g, b, a, so a
 * line adds 16 floats and a triangle 24. The Triangle and Line helpers do the appending, and the
 * Gizmo overloads forward to the default ones, so both shaders receive the same layout. Zone2D,
 * LightZone3D, Sphere3D and Sector3D compute points on arcs, grids or spherical rings, emit them
 * through these helpers and return a new list on each call.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Engine3D.Entities.Settings;

namespace AlbeDor.Engine3D.Entities.Utilities
{
    public static class BuildPrimitives
    {
        /// <summary>
        /// Number of arc segments per unit of cone direction length in Zone2D; shorter directions
        /// still get this many.
        /// </summary>
        const int ZoneArcSubdivisionsNumber = 100;

        public static void TriangleForDefaultShader(
            List<float> vertexBuffer,
            Vector3 v1,
            Vector3 v2,
            Vector3 v3,
            Vector4 c1,
            Vector4 c2,
            Vector4 c3
        )
        {
            vertexBuffer.Add(v1.X); vertexBuffer.Add(v1.Y); vertexBuffer.Add(v1.Z); vertexBuffer.Add(1);
            vertexBuffer.Add(c1.X); vertexBuffer.Add(c1.Y); vertexBuffer.Add(c1.Z); vertexBuffer.Add(c1.W);
            vertexBuffer.Add(v2.X); vertexBuffer.Add(v2.Y); vertexBuffer.Add(v2.Z); vertexBuffer.Add(1);
            vertexBuffer.Add(c2.X); vertexBuffer.Add(c2.Y); vertexBuffer.Add(c2.Z); vertexBuffer.Add(c2.W);
            vertexBuffer.Add(v3.X); vertexBuffer.Add(v3.Y); vertexBuffer.Add(v3.Z); vertexBuffer.Add(1);
            vertexBuffer.Add(c3.X); vertexBuffer.Add(c3.Y); vertexBuffer.Add(c3.Z); vertexBuffer.Add(c3.W);
        }
        public static void TriangleForDefaultShader(
            List<float> vertexBuffer,
            Vector3 v1,
            Vector3 v2,
            Vector3 v3,
            Vector4 color
        )
        {
            vertexBuffer.Add(v1.X); vertexBuffer.Add(v1.Y); vertexBuffer.Add(v1.Z); vertexBuffer.Add(1);
            vertexBuffer.Add(color.X); vertexBuffer.Add(color.Y); vertexBuffer.Add(color.Z); vertexBuffer.Add(color.W);
            vertexBuffer.Add(v2.X); vertexBuffer.Add(v2.Y); vertexBuffer.Add(v2.Z); vertexBuffer.Add(1);
            vertexBuffer.Add(color.X); vertexBuffer.Add(color.Y); vertexBuffer.Add(color.Z); vertexBuffer.Add(color.W);
            vertexBuffer.Add(v3.X); vertexBuffer.Add(v3.Y); vertexBuffer.Add(v3.Z); vertexBuffer.Add(1);
            vertexBuffer.Add(color.X); vertexBuffer.Add(color.Y); vertexBuffer.Add(color.Z); vertexBuffer.Add(color.W);
        }

        public static void TriangleForDefaultShader2D(
            List<float> vertexBuffer,
            Vector2 v1,
            Vector2 v2,
            Vector2 v3,
            Vector4 color
        )
        {
            // The 2D variant places its vertices on the z = 0 plane with the same eight-float
            // layout.
            vertexBuffer.Add(v1.X); vertexBuffer.Add(v1.Y); vertexBuffer.Add(0); vertexBuffer.Add(1);
            vertexBuffer.Add(color.X); vertexBuffer.Add(color.Y); vertexBuffer.Add(color.Z); vertexBuffer.Add(color.W);
            vertexBuffer.Add(v2.X); vertexBuffer.Add(v2.Y); vertexBuffer.Add(0); vertexBuffer.Add(1);
            vertexBuffer.Add(color.X); vertexBuffer.Add(color.Y); vertexBuffer.Add(color.Z); vertexBuffer.Add(color.W);
            vertexBuffer.Add(v3.X); vertexBuffer.Add(v3.Y); vertexBuffer.Add(0); vertexBuffer.Add(1);
            vertexBuffer.Add(color.X); vertexBuffer.Add(color.Y); vertexBuffer.Add(color.Z); vertexBuffer.Add(color.W);
        }

        public static void TriangleForGizmoShader(
            List<float> vertexBuffer,
            Vector3 v1,
            Vector3 v2,
            Vector3 v3,
            Vector4 color
        )
        {
            TriangleForDefaultShader(vertexBuffer, v1, v2, v3, color);
        }

        public static  void TriangleForGizmoShader(
            List<float> vertexBuffer,
            Vector3 v1,
            Vector3 v2,
            Vector3 v3,
            Vector4 c1,
            Vector4 c2,
            Vector4 c3
        )
        {
            TriangleForDefaultShader(vertexBuffer, v1, v2, v3, c1, c2, c3);
        }

        /// <summary>
        /// Appends two vertices for a line list; nothing separates consecutive lines, so the buffer
        /// has to be read in vertex pairs.
        /// </summary>
        public static void Line(
            List<float> vertexBuffer,
            Vector3 v1,
            Vector3 v2,
            Vector4 c1,
            Vector4 c2
        )
        {
            vertexBuffer.Add(v1.X); vertexBuffer.Add(v1.Y); vertexBuffer.Add(v1.Z); vertexBuffer.Add(1);
            vertexBuffer.Add(c1.X); vertexBuffer.Add(c1.Y); vertexBuffer.Add(c1.Z); vertexBuffer.Add(c1.W);
            vertexBuffer.Add(v2.X); vertexBuffer.Add(v2.Y); vertexBuffer.Add(v2.Z); vertexBuffer.Add(1);
            vertexBuffer.Add(c2.X); vertexBuffer.Add(c2.Y); vertexBuffer.Add(c2.Z); vertexBuffer.Add(c2.W);
        }

        public static void Line(
            List<float> vertexBuffer,
            Vector3 v1,
            Vector3 v2,
            Vector4 color
        )
        {
            vertexBuffer.Add(v1.X); vertexBuffer.Add(v1.Y); vertexBuffer.Add(v1.Z); vertexBuffer.Add(1);
            vertexBuffer.Add(color.X); vertexBuffer.Add(color.Y); vertexBuffer.Add(color.Z); vertexBuffer.Add(color.W);
            vertexBuffer.Add(v2.X); vertexBuffer.Add(v2.Y); vertexBuffer.Add(v2.Z); vertexBuffer.Add(1);
            vertexBuffer.Add(color.X); vertexBuffer.Add(color.Y); vertexBuffer.Add(color.Z); vertexBuffer.Add(color.W);
        }

        /// <summary>
        /// Builds a line list outlining a planar sector: a radius from position to the tip of
        /// direction, an arc swept about the world Y axis through angle radians around position,
        /// and, unless angle covers a full turn, a closing radius back to position. The w
        /// components of the inputs are dropped.
        /// </summary>
        public static List<float> Zone2D(Vector4 position, Vector4 direction, float angle)
        {
            List<float> elements = new List<float>();

            Vector4 zoneColor = ColorSettings.ZoneColor;

            Vector3 conePosition = new Vector3(position.X, position.Y, position.Z);
            Vector3 coneDirection = new Vector3(direction.X, direction.Y, direction.Z);

            Vector3 coneCenter = conePosition + coneDirection;

            if (angle < 2d * Math.PI)//Annular zone near Omni has no zave
            {
                BuildPrimitives.Line(elements, conePosition, coneCenter, zoneColor, zoneColor);
            }

            float coneDirectionLength = coneDirection.Length();

            int numberOfSubdivisions = ZoneArcSubdivisionsNumber;

            if (coneDirectionLength > 1)
            {
                //Increasing the number of subdivisions if the length of the conical beam is greater than 1 m
                numberOfSubdivisions = (int)(coneDirectionLength * ZoneArcSubdivisionsNumber);
            }

            // For example, a direction of length 2.5 gives 250 subdivisions, and an angle of PI/2
            // then gives a step of PI/500 per segment.
            float angleStep = angle / numberOfSubdivisions;

            Matrix4x4 stepRotationMatrix = Matrix4x4.CreateFromAxisAngle(Vector3.UnitY, angleStep);

            for (int i = 0; i < numberOfSubdivisions; i++)
            {
                // The tip is moved into coordinates relative to position so the rotation pivots on
                // position rather than on the world origin, then it is moved back.
                coneCenter -= conePosition;

                Vector3 newConeDirectionPoint = Vector3.Transform(coneCenter, stepRotationMatrix);

                coneCenter += conePosition;
                newConeDirectionPoint += conePosition;

                BuildPrimitives.Line(elements, coneCenter, newConeDirectionPoint, zoneColor, zoneColor);

                // Each segment starts where the last one ended, so after the loop coneCenter is
                // the arc's end point, which the closing line uses.
                coneCenter = newConeDirectionPoint;
            }

            if (angle < 2d * Math.PI)//Annular zone near Omni has no zave
            {
                BuildPrimitives.Line(elements, coneCenter, conePosition, zoneColor, zoneColor);
            }

            return elements;
        }

        /// <summary>
        /// Builds a triangle list over the grid of points that Helper.GetLightZoneData returns for
        /// the given data and orientation, indexed up to [359, 179] and sampled at every step-th
        /// row and column.
        /// </summary>
        public static List<float> LightZone3D(float[] iesData, Quaternion orientation, 
            Vector4 color, 
            uint step = 8
            )
        {
            List<float> elements = new List<float>();

            float startDistance = 0.01f;

            Vector3[,] points = Helper.GetLightZoneData(iesData, 360, 180, orientation, startDistance);

            // A step of 0 is raised to 1, and odd steps above 1 are rounded up to even: 3 becomes
            // 4, the default 8 is kept, and 1 stays as it is.
            if (step < 1) { step = 1; }
            if (step > 1 && step % 2 != 0) { step += 1; }

            // With step 8, i runs from 0 to 352 and j from 0 to 176, giving 45 by 23 cells of two
            // triangles each. The last cell in each direction is clamped to index 359 or 179, so
            // it closes onto the grid edge instead of reading past it.
            for (uint i = 0; i < 359; i += step)
            {
                for (uint j = 0; j < 179; j += step)
                {
                    uint ia = i + step;
                    uint ja = j + step;

                    if (ia > 359) { ia = 359; }
                    if (ja > 179) { ja = 179; }

                    // Each cell is split along its diagonal from (i, j) to (ia, ja) into two
                    // triangles.
                    Vector3 p1 = points[i, j];
                    Vector3 p2 = points[i, ja];
                    Vector3 p3 = points[ia, ja];

                    BuildPrimitives.TriangleForGizmoShader(elements, p1, p2, p3, color);

                    p1 = points[i, j];
                    p2 = points[ia, ja];
                    p3 = points[ia, j];
                    BuildPrimitives.TriangleForGizmoShader(elements, p1, p2, p3, color);
                }
            }

            return elements;
        }

        /// <summary>
        /// Builds a triangle list for a sphere centred on the origin at the given diameter, using
        /// tessellation latitude bands and twice as many longitude segments; a tessellation below 3
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static List<float> Sphere3D(Vector4 color, float diameter = 2, int tessellation = 16)
        {
            if (tessellation < 3)
            {
                throw new ArgumentOutOfRangeException("tessellation", "Must be >= 3");
            }

            List<float> elements = new List<float>();

            int verticalSegments = tessellation;
            int horizontalSegments = tessellation * 2;

            List<Vector3> vertices = new List<Vector3>();

            float radius = diameter / 2;

            // Rings run from latitude -PI/2 to PI/2, so the first and last rings collapse toward
            // the poles at y = -radius and y = radius, where the cos factor is near zero.
            for (int i = 0; i <= verticalSegments; i++)
            {
                float v = (float)(i * Math.PI / verticalSegments - (Math.PI / 2));
                float dy = (float)Math.Sin(v);
                float dxz = (float)Math.Cos(v);

                // j goes up to horizontalSegments inclusive, so u reaches 2PI and each ring has a
                // seam vertex at the same position as its first; tessellation 16 gives 17 rings of
                // 33 vertices.
                for (int j = 0; j <= horizontalSegments; j++)
                {
                    float u = (float)(j * 2 * Math.PI / horizontalSegments);
                    float dx = (float)Math.Sin(u);
                    float dz = (float)Math.Cos(u);

                    dx *= dxz;
                    dz *= dxz;

                    var normal = new Vector3(dx, dy, dz);

                    Vector3 pos = normal * radius;

                    vertices.Add(new Vector3(pos.X, pos.Y, pos.Z));
                }
            }

            int verticesPerSlice = horizontalSegments + 1;

            // Each (i, j) emits two triangles joining ring i to ring i+1. When j equals
            // horizontalSegments, nextJ wraps to 0, whose position matches the seam vertex.
            // Tessellation 16 gives 16 by 33 cells, or 1056 triangles.
            for (int i = 0; i < verticalSegments; i++)
            {
                for (int j = 0; j <= horizontalSegments; j++)
                {
                    int nextI = i + 1;
                    int nextJ = (j + 1) % verticesPerSlice;

                    Vector3 p1, p2, p3;

                    p1 = vertices[(i * verticesPerSlice) + nextJ];
                    p2 = vertices[(nextI * verticesPerSlice) + j];
                    p3 = vertices[(i * verticesPerSlice) + j];
                    BuildPrimitives.TriangleForGizmoShader(elements, p1, p2, p3, color);

                    p1 = vertices[(nextI * verticesPerSlice) + nextJ];
                    p2 = vertices[(nextI * verticesPerSlice) + j];
                    p3 = vertices[(i * verticesPerSlice) + nextJ];
                    BuildPrimitives.TriangleForGizmoShader(elements, p1, p2, p3, color);
                }
            }

            return elements;
        }

        /// <summary>
        /// Builds a unit-radius triangle list for a sphere with three cuts removed: polarAngle1
        /// degrees from the bottom pole, polarAngle2 degrees from the top pole, and azimuthAngle
        /// degrees of longitude. Every cut is then closed with triangles fanning to the origin.
        /// </summary>
        public static List<float> Sector3D(Vector4 color, 
            float polarAngle1, float polarAngle2, float azimuthAngle)
        {
            int tessellation = 36;

            // Polar angles go to 5-degree steps, matching the PI/36 grid step; azimuth goes to
            // 10-degree steps.
            polarAngle1 /= 5;
            polarAngle2 /= 5;
            azimuthAngle /= 10;

            // E.g. 100 and 80 degrees give 20+16=36 and throw; every cut must leave at least one
            // segment.
            if (polarAngle1 + polarAngle2 >= tessellation || azimuthAngle >= tessellation)
            {
                throw new Exception("BuildPrimitives.Sector3D: Incorrect angels");
            }

            List<float> elements = new List<float>();

            // Fractional steps are truncated, e.g. 12.5 degrees keeps 2.5 and removes 2 or 3
            // segments depending on rounding of the sum.
            int polarSegments = (int)(tessellation - polarAngle1 - polarAngle2);
            // Azimuth also uses the 5-degree grid step, so each removed 10-degree unit drops two
            // segments; for example, azimuthAngle 90 leaves (36 - 9) * 2 = 54 segments, covering
            // 270 degrees.
            int azimuthSegments = (int)(tessellation - azimuthAngle) * 2;

            List<Vector3> points = new List<Vector3>();

            float startAngle = MathF.PI / 2;
            float angleStep = (float)(Math.PI / tessellation);

            for (int i = 0; i <= polarSegments; i++)
            {
                // The unrounded polarAngle1 offsets every ring, so the first ring sits exactly at
                // the requested cut; for example, 12.5 degrees puts it at -77.5 degrees latitude.
                float vertical = (i + polarAngle1) * angleStep - startAngle;

                float dy = (float)Math.Sin(vertical);
                float dxz = (float)Math.Cos(vertical);

                for (int j = 0; j <= azimuthSegments; j++)
                {
                    float horizontal = j * angleStep;

                    float dx = (float)Math.Sin(horizontal);
                    float dz = (float)Math.Cos(horizontal);

                    dx *= dxz;
                    dz *= dxz;

                    points.Add(new Vector3(dx, dy, dz));
                }
            }

            int horizontalCount = azimuthSegments + 1;

            for (int i = 0; i < polarSegments; i++)
            {
                for (int j = 0; j < azimuthSegments; j++)
                {
                    // Because j stays below azimuthSegments, nextJ never wraps here and is always
                    // j + 1.
                    int nextJ = (j + 1) % horizontalCount;

                    int number = i * horizontalCount;

                    int next = number + horizontalCount;

                    Vector3 p1, p2, p3;

                    p1 = points[number + nextJ];
                    p2 = points[next + j];
                    p3 = points[number + j];
                    BuildPrimitives.TriangleForGizmoShader(elements, p1, p2, p3, color);

                    p1 = points[next + nextJ];
                    p2 = points[next + j];
                    p3 = points[number + nextJ];
                    BuildPrimitives.TriangleForGizmoShader(elements, p1, p2, p3, color);
                }
            }

            Vector3 origin = new Vector3(0, 0, 0);

            //Build low cup triangles
            if (polarAngle1 > 0)
            {
                for (int i = 0; i < azimuthSegments; i++)
                {
                    BuildPrimitives.TriangleForGizmoShader(elements, points[i], origin, points[i + 1], color);
                }
            }

            //Build high cup triangles
            if (polarAngle2 > 0)
            {
                // This is the index of the first point on the top ring, the upper cut edge.
                int number = polarSegments * horizontalCount;

                for (int i = 0; i < azimuthSegments; i++)
                {
                    BuildPrimitives.TriangleForGizmoShader(elements, points[number + i], origin, points[number + i + 1], color);
                }
            }

            //Build azimuth triangles
            if (azimuthAngle > 0)
            {
                // These are the two side walls of the azimuth cut: column azimuthSegments and
                // column 0 are each joined to the origin with one triangle per polar band, so each
                // wall is a fan of triangles.
                for (int i = 0; i < polarSegments; i++)
                {
                    int number = i * horizontalCount;

                    Vector3 v33 = points[azimuthSegments + number];
                    Vector3 v34 = points[azimuthSegments + number + horizontalCount];
                    Vector3 v30 = points[number];
                    Vector3 v31 = points[number + horizontalCount];

                    BuildPrimitives.TriangleForGizmoShader(elements, v33, v34, origin, color);
                    BuildPrimitives.TriangleForGizmoShader(elements, v30, v31, origin, color);
                }
            }

            return elements;
        }
    }
}
