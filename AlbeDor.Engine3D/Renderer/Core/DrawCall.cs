/*
 * Holds one batch of per-instance shader data for a single geometry and material pair, and draws
 * it with instancing through a SceneObjectsDrawer. A dynamic GPU vertex buffer, sized once in the
 * constructor, backs a CPU array that is refilled each time. The expected order is Begin to reset
 * the count, Add for each instance, Update to upload the filled part of the array, then Perform to
 * issue the draw. Update and Perform both do nothing while no instance has been added.
 */
using System;
using System.Runtime.InteropServices;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Renderer.Resources;
using NLog;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace AlbeDor.Engine3D.Renderer.Core
{
    public class DrawCall : IDisposable
    {
        private readonly DxLod _geometry;
        private readonly DxMaterial _material;
        private readonly VertexBufferBinding _instanceBufferBinding;

        private ShaderInstanceData[] _shaderInstanceDatas;
        private int _instanceCount;
        private bool _disposed;
        /// <summary>
        /// Instance count the GPU buffer was created for. It never changes, so Add stops at this
        /// limit even after Begin makes the CPU array larger.
        /// </summary>
        private readonly int _bufferCapacity;

        public ShaderId ShaderId { get; }
        public int Id { get; }

        public DrawCall(DxLod geometryData, DxMaterial material, int instanceCount, ShaderId shaderId, int id)
        {
            // A zero count is rejected because the buffer would have no size. A negative count
            // fails when the array is allocated.
            if (instanceCount == 0)
            {
                throw new ArgumentException("Array size must be > 0");
            }

            _geometry = geometryData;
            _material = material;
            _shaderInstanceDatas = new ShaderInstanceData[instanceCount];
            _bufferCapacity = instanceCount;


            // The buffer is filled from the zeroed array and made Dynamic with CPU write access,
            // so Update can map it with WriteDiscard each frame.
            var buff = Buffer.Create(_geometry.Device, BindFlags.VertexBuffer, _shaderInstanceDatas, 0, ResourceUsage.Dynamic
                , CpuAccessFlags.Write, ResourceOptionFlags.None, 0);

            _instanceBufferBinding = new VertexBufferBinding(buff, Marshal.SizeOf(typeof(ShaderInstanceData)), 0);

            ShaderId = shaderId;
            Id = id;     
        }


        ~DrawCall()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _instanceBufferBinding.Buffer?.Dispose();
                }

                _disposed = true;
            }
        }
        public void Perform(SceneObjectsDrawer drawer, RenderPassId renderStage)
        {
            if (_instanceCount == 0 || _geometry == null || _material == null)
            {
                return;
            }

            drawer.Draw(_geometry, _material, _material.DiffuseTexture?.Texture2DView, _material.OpacityTexture?.Texture2DView,
                _instanceBufferBinding, _instanceCount, renderStage);
        }

        /// <summary>
        /// Resizing replaces only the CPU array; the GPU buffer keeps its original size, so instances
        /// beyond the constructor's count are dropped in Add.
        /// </summary>
        public void Begin(int size)
        {
            _instanceCount = 0;
            if (_shaderInstanceDatas.Length != size)
            {
                _shaderInstanceDatas = new ShaderInstanceData[size];
            }
        }

        public void Add(NewInstanceData instanceData)
        {
            // Extra instances beyond the array or GPU buffer size are logged and dropped, not grown.
            if (_instanceCount >= _shaderInstanceDatas.Length || _instanceCount >= _bufferCapacity)
            {
                LogManager.GetCurrentClassLogger().Warn("Too many data for instance buffer");
                return;
            }

            // Begin does not clear slots, so the copy writes into whatever the reused slot held
            // from an earlier fill.
            _shaderInstanceDatas[_instanceCount++].CopyChangedFieldsFromInstanceData(instanceData);
        }

        public void Update()
        {
            if (_instanceCount == 0)
            {
                return;
            }

            // WriteDiscard hands back fresh buffer memory, and only the first _instanceCount
            // entries are written; Perform draws exactly that many.
            _geometry.Device.ImmediateContext.MapSubresource(_instanceBufferBinding.Buffer, MapMode.WriteDiscard, MapFlags.None, out var instanceDataStream);
            using (instanceDataStream)
            {

                instanceDataStream.WriteRange(_shaderInstanceDatas, 0, _instanceCount);
                _geometry.Device.ImmediateContext.UnmapSubresource(_instanceBufferBinding.Buffer, 0);
            }
        }
    }
}
