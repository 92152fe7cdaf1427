/*
 * Turns one mesh level of detail into Direct3D 11 buffers. The constructor interleaves positions,
 * colors, normals, texture coordinates and color indices into one float array and uploads it as a
 * vertex buffer. It uploads the indices as an index buffer and records the topology and index
 * count for drawing. Each instance also creates a transparent render state, owns it together with
 * both buffers, and releases all three in Dispose. Equality and hashing use only the mesh level's
 * Id.
 */
using System;
using System.Collections.Generic;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Renderer.Core.DirectX;
using AlbeDor.Mathematics;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.Resources
{
    public class DxLod : IDisposable
    {
        /// <summary>
        /// Copied from meshLod.Id and used as both the hash code and the equality key, so instances
        /// built from levels with the same Id compare equal.
        /// </summary>
        private readonly int _id;
        public DxRenderState RenderState { get; }
        private List<VertexFormatItem> VertexFormat { get; }
        public PrimitiveTopology PrimitiveTopology { get; }
        private Buffer VertexBuffer { get; }
        public VertexBufferBinding VertexBufferBinding { get; }
        public Buffer IndexBuffer { get; }
        public int IndexCountPerInstance { get; }
        public SharpDX.Direct3D11.Device Device { get; }
        /// <summary>
        /// Number of floats per vertex in the interleaved layout written by BuildVertexBuffer.
        /// </summary>
        private const int MaxMeshBlock = 15;

        public DxLod(SharpDX.Direct3D11.Device device, LCMeshLod meshLod, LCMeshDescription meshDescription)
        {
            Device = device;
            RenderState = DxRenderState.Transparent(device);
            
            VertexFormat = meshLod.VertexFormat;
            // Mesh primitive types with no Direct3D match map to Undefined.
            PrimitiveTopology = PrimitiveTypeToTopology(meshLod.PrimitiveType);
            var buffer = BuildVertexBuffer(meshLod);
            VertexBuffer = Buffer.Create(device, BindFlags.VertexBuffer, buffer);
            // The local reference to the float array is dropped once the vertex buffer has been
            // created from it.
            buffer = null;
            // Stride matches the buffer layout: every vertex holds 15 floats, which is 60 bytes.
            var stride = MaxMeshBlock * sizeof(float);
            VertexBufferBinding = new VertexBufferBinding(
            VertexBuffer,        
            stride,  // this is the stride between two consecutive vertices
            0);
            // The number of indices uploaded here is what IndexCountPerInstance reports for draw
            // calls.
            IndexBuffer = Buffer.Create(device, BindFlags.IndexBuffer, meshLod.Indices);
            IndexCountPerInstance = meshLod.Indices.Length;
            _id = meshLod.Id;
        }
        /// <summary>
        /// Writes 15 floats per vertex, at byte offsets 0, 16, 32, 48 and 56 inside each vertex.
        /// Position with w forced to 1 goes at elements 0-3, RGBA color at 4-7, normal with w
        /// forced to 1 at 8-11, texture coordinate at 12-13 and color index at 14. For example, 3
        /// positions give a 45-float array, and vertex 2 starts at element 30, which is byte 120.
        /// Colors, Normals, TextureCoordinates and ColorIndices must each hold at least as many
        /// entries as Positions, otherwise the indexing throws.
        /// </summary>
        private static float[] BuildVertexBuffer(in LCMeshLod mesh)
        {
            float[] buffers = new float[mesh.Positions.Length * MaxMeshBlock];
            int k = 0;

            for (int i = 0; i < mesh.Positions.Length; i++)
            {
                buffers[k++] = mesh.Positions[i].X;
                buffers[k++] = mesh.Positions[i].Y;
                buffers[k++] = mesh.Positions[i].Z;
                buffers[k++] = 1;
                buffers[k++] = mesh.Colors[i].X;
                buffers[k++] = mesh.Colors[i].Y;
                buffers[k++] = mesh.Colors[i].Z;
                buffers[k++] = mesh.Colors[i].W;
                buffers[k++] = mesh.Normals[i].X;
                buffers[k++] = mesh.Normals[i].Y;
                buffers[k++] = mesh.Normals[i].Z;
                buffers[k++] = 1;
                buffers[k++] = mesh.TextureCoordinates[i].X;
                buffers[k++] = mesh.TextureCoordinates[i].Y;
                buffers[k++] = mesh.ColorIndices[i];
            }

            return buffers;
        }
        private static void BuildVertexBuffer(in LCMeshLod mesh, in float[] buff)
        {
            int k = 0;

            for (int i = 0; i < mesh.Positions.Length; i++)
            {
                buff[k++] = mesh.Positions[i].X;
                buff[k++] = mesh.Positions[i].Y;
                buff[k++] = mesh.Positions[i].Z;
                buff[k++] = 1;
                buff[k++] = mesh.Colors[i].X;
                buff[k++] = mesh.Colors[i].Y;
                buff[k++] = mesh.Colors[i].Z;
                buff[k++] = mesh.Colors[i].W;
                buff[k++] = mesh.Normals[i].X;
                buff[k++] = mesh.Normals[i].Y;
                buff[k++] = mesh.Normals[i].Z;
                buff[k++] = 1;
                buff[k++] = mesh.TextureCoordinates[i].X;
                buff[k++] = mesh.TextureCoordinates[i].Y;
                buff[k++] = mesh.ColorIndices[i];
            }
        }
        public override int GetHashCode() => _id;

        /// <summary>
        /// Matches any DxLod with the same _id, even a distinct instance holding different buffers.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (null == obj)
                return false;
            if (obj == this)
                return true;

            if (!(obj is DxLod other))
                return false;

            return _id == other._id;
        }
        private static int GetVertexSize(IEnumerable<VertexFormatItem> vertexFormat)
        {
            int size = 0;
            foreach (var item in vertexFormat)
            {
                switch (item)
                {
                    case VertexFormatItem.TextureCoordinate:
                        size += 8;
                        break;
                    case VertexFormatItem.ColorIndex:
                        size += 4;
                        break;
                    default:
                        size += 16;
                        break;
                }
            }
            return size;
        }
        private static PrimitiveTopology PrimitiveTypeToTopology(PrimitiveTypes primitiveType)
        {
            return primitiveType switch
            {
                PrimitiveTypes.PointList => PrimitiveTopology.PointList,
                PrimitiveTypes.LineList => PrimitiveTopology.LineList,
                PrimitiveTypes.TriangleList => PrimitiveTopology.TriangleList,
                PrimitiveTypes.TriangleStrip => PrimitiveTopology.TriangleStrip,
                _ => PrimitiveTopology.Undefined
            };
        }
        private void ReleaseUnmanagedResources()
        {
            // Free Unmanaged Objects
        }

        /// <summary>
        /// disposing is true only on the path through the public Dispose. The finalizer passes
        /// false and so skips the render state and buffers, which are released only by an explicit
        /// Dispose.
        /// </summary>
        private void Dispose(bool disposing)
        {
            ReleaseUnmanagedResources();
            if (!disposing)
                return;
            // Free Managed Objects, so here we will release all reference to dispose object
            RenderState?.Dispose();
            VertexBuffer?.Dispose();
            IndexBuffer?.Dispose();
        }

        /// <summary>
        /// Finalization is suppressed because the explicit path has already released everything
        /// this object owns.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~DxLod() {Dispose(false);}
    }
}
