/*
 * Builds a replacement light mesh shaped as a capped tube that fits a bounding box: the box's
 * largest extent becomes the tube length and its smallest extent becomes the diameter.
 * GenerateLCMesh picks a transform that lays the tube, which Tube builds along +Y, onto the box's
 * longest axis. GenerateMeshLod then turns the Tube vertices into an LCMeshLod whose indices walk
 * them as a strip. The mesh gets two LODs, each generated with the same parameters.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Mathematics;

namespace AlbeDor.Model.Services.Repository
{
    using System;
    using System.Linq;
    using System.Numerics;
    using CommonEntities.Enums;

    public static class LightTube {
        private const int DimensionX = 0;
        private const int DimensionY = 1;
        private const int DimensionZ = 2;

        /// <summary>
        /// Returns the axis with the largest extent. Ties with X go to X, and when Y equals Z the Z
        /// branch is taken, so size (1,3,3) gives Z.
        /// </summary>
        private static int GetMaximumDimensionIndex(Vector3 size)
        {
            if (size.Y > size.Z) {
                return size.Y > size.X ? DimensionY : DimensionX;
            }
            return size.Z > size.X ? DimensionZ : DimensionX;
        }

        public static LCMesh GenerateLCMesh(BoundingBox boundingBox, int pixelCount, int anglesCount) {
            Vector3 size = boundingBox.GetSize();
            float length = Math.Max(size.X, Math.Max(size.Y, size.Z));
            float diameter = Math.Min(size.X, Math.Min(size.Y, size.Z));
            var tubeParams = new TubeParams {
                Diameter = diameter,
                Length = length,
                PixelCount = pixelCount
            };
            int maxDimensionIndex = GetMaximumDimensionIndex(size);
            Matrix4x4 transform = Matrix4x4.Identity;
            // System.Numerics multiplies row vectors, so the translation applies before the
            // rotation. The tube is shifted by half its length along Y, then RotationZ(pi/2) lays
            // it along X or RotationX(pi/2) lays it along Z. A box whose longest side is Y keeps
            // the identity transform.
            switch (maxDimensionIndex) {
                case DimensionX:
                    var translate = Matrix4x4.CreateTranslation(new Vector3(0, -length / 2.0f, 0));
                    var rotateX = Matrix4x4.CreateRotationZ((float)Math.PI / 2f);
                    transform = translate * rotateX;
                    break;
                case DimensionZ:
                    var translate2 = Matrix4x4.CreateTranslation(new Vector3(0, -length / 2.0f, 0));
                    var rotateZ = Matrix4x4.CreateRotationX((float)Math.PI / 2f);
                    transform = translate2 * rotateZ;
                    break;
            }
            //лампа
            var mesh = new LCMesh("lc_lightmesh");
            var lod_0 = GenerateMeshLod(tubeParams, transform, anglesCount);
            var lod_1 = GenerateMeshLod(tubeParams, transform, anglesCount);
            mesh.AddLod(lod_0);
            mesh.AddLod(lod_1);
            return mesh;
        }

        private static LCMeshLod GenerateMeshLod(TubeParams tubeParams, Matrix4x4 transform, int maxFaces) {
            var tube = new Tube(tubeParams, maxFaces);
            int count = tube.Vertices.Count();
            var positions = new Vector3[count];
            var vertexTags = new int[count];
            for (int i = 0; i < count; i++) {
                var vertex = tube.Vertices[i];
                var position = new Vector3(vertex.X, vertex.Y, vertex.Z);
                positions[i] = Vector3.Transform(position, transform);
                // W carries the integer segment tag that Tube assigns.
                vertexTags[i] = (int)vertex.W;
            }
            // Each face reuses the last two indices of the previous face, so 6 vertices give 4
            // faces: 0,1,2, 1,2,3, 2,3,4, 3,4,5.
            int facesCount = count - 2;
            var indices = new int[facesCount * 3];
            int index = 0;
            for (int col = 0; col < facesCount; col++) {
                indices[col * 3] = index++;
                indices[col * 3 + 1] = index++;
                indices[col * 3 + 2] = index++;
                //restore point
                index -= 2;
            }
            // Every vertex gets white (Vector4.One) colour and the same +Y normal; no per-face
            // normals are computed.
            var colors = new Vector4[positions.Length];
            for (int col = 0; col < colors.Length; col++) {
                colors[col] = Vector4.One;
            }
            var normals = new Vector3[positions.Length];
            for (int col = 0; col < normals.Length; col++) {
                normals[col] = Vector3.UnitY;
            }
            return new LCMeshLod(positions, colors, normals, null, vertexTags, indices, PrimitiveTypes.TriangleStrip, null, false, 0, -1, "lc_lightmesh");
        }
    }
}
