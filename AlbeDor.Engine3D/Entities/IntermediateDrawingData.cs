using System.Collections.Generic;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Mathematics;
using CullMode = SharpDX.Direct3D11.CullMode;
using FillMode = SharpDX.Direct3D11.FillMode;

namespace AlbeDor.Engine3D.Entities
{
    /// <summary>
    /// Copy of an EngineDrawingData for the render thread. Taking the copy clears the source's
    /// dirty-geometry flag, so only the first copy after a rebuild asks the renderer to rebuild
    /// its buffers.
    /// </summary>
    public class IntermediateDrawingData
    {
        public ShaderId ShaderId { get; private set; }

        public PrimitiveTypes PrimitiveType { get; private set; }

        public List<VertexFormatItem> VertexFormat { get; private set; }

        /// <summary>
        /// The source replaces its arrays on every build, so they are shared, not copied.
        /// </summary>
        public float[] VertexBuffer { get; private set; }

        public uint[] IndexBuffer { get; private set; }

        public IntermediateMaterial Material { get; private set; }

        public FillMode FillMode { get; private set; }

        public CullMode CullMode { get; private set; }

        public bool IsFrontCounterClockwise { get; private set; }

        public int DepthBias { get; private set; }

        public bool UseMipMapping { get; private set; }

        public bool DirtyGeometry { get; private set; }

        public IntermediateDrawingData(EngineDrawingData engineDrawingData)
        {
            ShaderId = engineDrawingData.ShaderId;
            PrimitiveType = engineDrawingData.PrimitiveType;
            VertexFormat = engineDrawingData.VertexFormat;
            VertexBuffer = engineDrawingData.VertexBuffer;
            IndexBuffer = engineDrawingData.IndexBuffer;
            Material = new IntermediateMaterial(engineDrawingData.Material);
            FillMode = engineDrawingData.FillMode;
            CullMode = engineDrawingData.CullMode;
            IsFrontCounterClockwise = engineDrawingData.IsFrontCounterClockwise;
            DepthBias = engineDrawingData.DepthBias;
            UseMipMapping = engineDrawingData.UseMipMapping;
            DirtyGeometry = engineDrawingData.DirtyGeometry;
            engineDrawingData.SetGeometryDirty(false);
        }

        public void Cleanup()
        {
            VertexBuffer = null;
            IndexBuffer = null;
            VertexFormat = null;
            Material?.Cleanup();
            Material = null;
            DirtyGeometry = false;
        }
    }
}
