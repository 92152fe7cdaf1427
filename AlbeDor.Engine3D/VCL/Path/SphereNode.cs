/*
 * Sphere mesh with 16 segments, drawn once per instance, with ray picking against each instance's
 * transformed triangles. TryIntersection walks the instances in enumeration order and returns the
 * key of the first one hit. On no hit it returns false with -1.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.VCL.Path {
    public class SphereNode : Entity {
        private const int TriangleVertexCount = 3;

        public SphereNode(Vector4 color, float diameter) {
            var triangleList = BuildPrimitives.Sphere3D(color, diameter, 16);
            EngineDrawingData.BuildTriangleListWithPathShader(triangleList);
        }
        
        public bool TryIntersection(Ray ray, out int index) {
            index = -1;
            var meshWithMaterial = EngineDrawingData;
            var trianglesCount = meshWithMaterial.IndexBuffer.Length / TriangleVertexCount;
            var vertices = new Vector3[TriangleVertexCount];
            int instanceId;
            InstanceData instanceData;

            foreach (var (id, data) in Instances) {
                instanceId = id;
                instanceData = data;

                vertices = new Vector3[TriangleVertexCount];

                for (var j = 0; j < trianglesCount; j++) {
                    meshWithMaterial.GetVertices(j, TriangleVertexCount, ref vertices);

                    for (var k = 0; k < TriangleVertexCount; k++) {
                        // Mesh vertices are in model space; each instance's transform places them
                        // in the world, so one mesh serves every node.
                        vertices[k] = Vector3.Transform(vertices[k], instanceData.Transform);
                    }

                    // The first hit wins, not the nearest one, so overlapping nodes resolve to
                    // whichever is enumerated first.
                    if (Collision.RayIntersectsTriangle(ray, vertices[0], vertices[1], vertices[2], out var _)) {
                        index = instanceId;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
