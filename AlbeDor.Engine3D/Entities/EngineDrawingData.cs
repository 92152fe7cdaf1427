using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Mathematics;
using CullMode = SharpDX.Direct3D11.CullMode;
using FillMode = SharpDX.Direct3D11.FillMode;

namespace AlbeDor.Engine3D.Entities
{
    /// <summary>
    /// Geometry of an entity as the renderer takes it: an interleaved vertex buffer, a 32-bit index
    /// buffer, the shader that draws it and its raster settings. The Build methods take vertices
    /// as written by BuildPrimitives (position xyzw, colour rgba, and uv for the skybox) and index
    /// them in order. Building does not mark the geometry dirty; callers that rebuild a drawn
    /// entity call SetGeometryDirty(true).
    /// </summary>
    public class EngineDrawingData
    {
        private static readonly List<VertexFormatItem> PositionColorFormat = [VertexFormatItem.Position, VertexFormatItem.Color];
        private static readonly List<VertexFormatItem> PositionColorTextureFormat = [VertexFormatItem.Position, VertexFormatItem.Color, VertexFormatItem.TextureCoordinate];

        /// <summary>
        /// Floats per vertex for each format: 4 position + 4 colour, and 2 more for uv.
        /// </summary>
        private const int PositionColorVertexSize = 8;
        private const int PositionColorTextureVertexSize = 10;

        private int _vertexSize = PositionColorVertexSize;

        public ShaderId ShaderId { get; private set; } = ShaderId.Default;

        public PrimitiveTypes PrimitiveType { get; private set; } = PrimitiveTypes.TriangleList;

        public List<VertexFormatItem> VertexFormat { get; private set; } = PositionColorFormat;

        public float[] VertexBuffer { get; private set; } = [];

        public uint[] IndexBuffer { get; private set; } = [];

        public BoundingBox Bounds { get; private set; } = BoundingBox.Zero;

        public EngineMaterial Material { get; } = new EngineMaterial();

        public FillMode FillMode { get; private set; } = FillMode.Solid;

        /// <summary>
        /// Helpers are seen from both sides, so nothing is culled.
        /// </summary>
        public CullMode CullMode { get; private set; } = CullMode.None;

        public bool IsFrontCounterClockwise { get; private set; }

        public int DepthBias { get; private set; } = RenderingSettings_Common.DepthBias;

        public bool UseMipMapping { get; private set; } = true;

        public bool DirtyGeometry { get; private set; }

        public void BuildTriangleListWithDefaultShader(List<float> vertices) =>
            Build(vertices, ShaderId.Default, PrimitiveTypes.TriangleList, PositionColorFormat, PositionColorVertexSize);

        public void BuildTriangleListWithGizmoShader(List<float> vertices) =>
            Build(vertices, ShaderId.Gizmo, PrimitiveTypes.TriangleList, PositionColorFormat, PositionColorVertexSize);

        public void BuildTriangleListWithPathShader(List<float> vertices) =>
            Build(vertices, ShaderId.Path, PrimitiveTypes.TriangleList, PositionColorFormat, PositionColorVertexSize);

        public void BuildTriangleListWithDecorShader(List<float> vertices) =>
            Build(vertices, ShaderId.Decor, PrimitiveTypes.TriangleList, PositionColorFormat, PositionColorVertexSize);

        public void BuildLineListWithDecorShader(List<float> vertices) =>
            Build(vertices, ShaderId.Decor, PrimitiveTypes.LineList, PositionColorFormat, PositionColorVertexSize);

        /// <summary>
        /// Triangle list drawn with the given program, such as the full-screen rectangles.
        /// </summary>
        public void BuildTriangleListWithShader(ShaderId shaderId, List<float> vertices) =>
            Build(vertices, shaderId, PrimitiveTypes.TriangleList, PositionColorFormat, PositionColorVertexSize);

        /// <summary>
        /// The texture path (empty for a plain colour) becomes the material's diffuse texture.
        /// </summary>
        public void BuildTriangleListWithSkyboxShader(List<float> vertices, string texture)
        {
            Build(vertices, ShaderId.Skybox, PrimitiveTypes.TriangleList, PositionColorTextureFormat, PositionColorTextureVertexSize);
            Material.SetDiffuseTexture(texture);
        }

        public void SetGeometryDirty(bool dirtyGeometry)
        {
            DirtyGeometry = dirtyGeometry;
        }

        public void SetFillMode(FillMode fillMode)
        {
            FillMode = fillMode;
        }

        /// <summary>
        /// Positions of the vertices of one primitive, read through the index buffer: primitive i
        /// spans indices i * verticesCount up to (i + 1) * verticesCount - 1.
        /// </summary>
        public void GetVertices(int primitiveIndex, int verticesCount, ref Vector3[] positions)
        {
            for (int i = 0; i < verticesCount; i++)
            {
                var offset = (int)IndexBuffer[primitiveIndex * verticesCount + i] * _vertexSize;
                positions[i] = new Vector3(VertexBuffer[offset], VertexBuffer[offset + 1], VertexBuffer[offset + 2]);
            }
        }

        private void Build(List<float> vertices, ShaderId shaderId, PrimitiveTypes primitiveType,
            List<VertexFormatItem> vertexFormat, int vertexSize)
        {
            ShaderId = shaderId;
            PrimitiveType = primitiveType;
            VertexFormat = vertexFormat;
            _vertexSize = vertexSize;

            // New arrays each time, so copies taken for the renderer keep the geometry they saw.
            var vertexBuffer = vertices.ToArray();
            var vertexCount = vertexBuffer.Length / vertexSize;
            var indexBuffer = new uint[vertexCount];
            var points = new Vector3[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                indexBuffer[i] = (uint)i;
                points[i] = new Vector3(vertexBuffer[i * vertexSize], vertexBuffer[i * vertexSize + 1], vertexBuffer[i * vertexSize + 2]);
            }

            VertexBuffer = vertexBuffer;
            IndexBuffer = indexBuffer;
            Bounds = vertexCount == 0 ? BoundingBox.Zero : new BoundingBox(points);
        }
    }
}
