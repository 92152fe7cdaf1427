using System.Numerics;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.VCL.Path {
    /// <summary>
    /// Cylinder mesh drawn once per instance: unit length along its local Y from 0 to 1, so an
    /// instance's Y scale sets the segment length. Instance keys are the segment indices the route
    /// assigns.
    /// </summary>
    public class CylinderArc : Entity {
        private const int Segments = 16;
        private const int TriangleVertexCount = 3;

        public CylinderArc(Vector4 color, float diameter) {
            var radius = diameter / 2;
            var triangleList = new List<float>();
            for (var i = 0; i < Segments; i++) {
                var a1 = 2 * MathF.PI * i / Segments;
                var a2 = 2 * MathF.PI * (i + 1) / Segments;
                var p1 = new Vector3(radius * MathF.Cos(a1), 0, radius * MathF.Sin(a1));
                var p2 = new Vector3(radius * MathF.Cos(a2), 0, radius * MathF.Sin(a2));
                var q1 = p1 + Vector3.UnitY;
                var q2 = p2 + Vector3.UnitY;
                BuildPrimitives.TriangleForGizmoShader(triangleList, p1, q1, q2, color);
                BuildPrimitives.TriangleForGizmoShader(triangleList, p1, q2, p2, color);
            }

            EngineDrawingData.BuildTriangleListWithPathShader(triangleList);
        }

        /// <summary>
        /// Ray test against every triangle of every instance, hidden ones included, in world space.
        /// Returns the nearest hit: its point and the key of its instance.
        /// </summary>
        public bool TryIntersection(Ray ray, out Vector3 point, out int index) {
            point = Vector3.Zero;
            index = -1;
            var nearest = float.MaxValue;
            var trianglesCount = EngineDrawingData.IndexBuffer.Length / TriangleVertexCount;
            var vertices = new Vector3[TriangleVertexCount];

            foreach (var (id, instanceData) in Instances) {
                for (var j = 0; j < trianglesCount; j++) {
                    EngineDrawingData.GetVertices(j, TriangleVertexCount, ref vertices);
                    for (var k = 0; k < TriangleVertexCount; k++) {
                        vertices[k] = Vector3.Transform(vertices[k], instanceData.Transform);
                    }

                    if (Collision.RayIntersectsTriangle(ray, vertices[0], vertices[1], vertices[2], out float distance) && distance < nearest) {
                        nearest = distance;
                        index = id;
                        point = ray.Position + ray.Direction * distance;
                    }
                }
            }

            return index >= 0;
        }
    }

    /// <summary>
    /// Adds a point: after the segment under the mouse, or at the end of the route.
    /// </summary>
    public class CreatePointArgs : RouteArgs {
        public CreatePointArgs(Vector3 position) : base(position) { }
    }

    /// <summary>
    /// Moves the point being dragged, or the last one.
    /// </summary>
    public class MovePickedPointArgs : RouteArgs {
        public MovePickedPointArgs(Vector3 position) : base(position) { }
    }
}
