/*
 * Collects light, IES, color and voxel data from callers on synchronized stacks and later uploads
 * it to the GPU. Each Update* setter pushes its payload and raises a matching dirty flag.
 * UpdateLights then checks each flag in a fixed order and, for each raised one, runs a builder.
 * The builder takes the most recently pushed payload, discards older ones, creates a structured
 * buffer or texture array, and binds its view to fixed vertex and pixel shader slots, or unbinds
 * those slots when the payload is null or empty. Clear drops all pending payloads and unbinds
 * every slot.
 */
namespace AlbeDor.Engine3D.Renderer.ProcessingUnits.DirectX
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Numerics;
    using System.Runtime.InteropServices;
    using SharpDX;
    using SharpDX.Direct3D11;
    using SharpDX.DXGI;
    using Global;
    using Helpers.DirectX;
    using Device = SharpDX.Direct3D11.Device;
    using Vector4 = System.Numerics.Vector4;

    public class DxLightsProcessingUnit
    {
        private readonly Device _device;
        private readonly DeviceContext _deviceContext;

        /// <summary>
        /// Dirty flags are raised by the public setters and lowered by UpdateLights or Clear; a
        /// raised flag with an empty stack makes the matching builder return without touching its
        /// slots.
        /// </summary>
        private bool _needUpdateLightSources;
        private bool _needUpdateLightSourceInstances;
        private bool _needUpdateVoxelData;
        private bool _needUpdateLightSourceColors;
        private bool _needUpdateFakeColors;

        /// <summary>
        /// Reusable staging array for the light-instance packet; it is reallocated only when the
        /// packet length changes, and every element is overwritten on each use.
        /// </summary>
        private float[] _colorsBuffer;

        /// <summary>
        /// Each stack holds pending payloads of one kind; builders use only the top (newest) item
        /// and then clear the rest, so intermediate pushes between two UpdateLights calls are never
        /// uploaded.
        /// </summary>
        private readonly Stack _iesStack =
            Stack.Synchronized(new Stack());
        private readonly Stack _lightSourcesDataStack =
            Stack.Synchronized(new Stack());
        private readonly Stack _voxelGridStack =
            Stack.Synchronized(new Stack());
        private readonly Stack _voxelListsStack =
            Stack.Synchronized(new Stack());
        private readonly Stack _lightSourcesColorsStack =
            Stack.Synchronized(new Stack());
        private readonly Stack _fakeColorsStack =
           Stack.Synchronized(new Stack());

        /// <summary>
        /// All bindings and subresource updates go through the device's immediate context, so
        /// UpdateLights and Clear must run on the thread that owns that context.
        /// </summary>
        public DxLightsProcessingUnit(Device device)
        {
            _device = device;
            _deviceContext = device.ImmediateContext;
        }

        /// <summary>
        /// Each entry is one light's float block; every entry must have the length of the first
        /// one, because CreateSpotLightSrcInstanceDataStructBuff sizes the packet from it.
        /// </summary>
        public void UpdateLightSourceData(List<float[]> lightSourceData)
        {
            _lightSourcesDataStack.Push(lightSourceData);
            _needUpdateLightSourceInstances = true;
        }

        public void UpdateFakeColors(Vector4[] colors)
        {
            _fakeColorsStack.Push(colors);
            _needUpdateFakeColors = true;
        }

        /// <summary>
        /// Unlike the other setters, this one ignores new colors while an earlier set is still
        /// pending, so the first set pushed since the last UpdateLights is the one uploaded.
        /// </summary>
        public void UpdateLightSourceColors(Vector4[] colors)
        {
            if (_needUpdateLightSourceColors)
            {
                return;
            }
            _lightSourcesColorsStack.Push(colors);
            _needUpdateLightSourceColors = true;
        }

        /// <summary>
        /// Each entry fills one 360x180 slice of the texture array built in
        /// CreateTex2DArrayFromData.
        /// </summary>
        public void UpdateIesData(List<float[]> iesData)
        {
            _iesStack.Push(iesData);
            _needUpdateLightSources = true;
        }

        /// <summary>
        /// Both packets are pushed together so the two stacks stay paired; the builder needs both
        /// non-empty before it does anything.
        /// </summary>
        public void UpdateVoxelData(float[] voxelGridPacket, float[] voxelListsPacket)
        {
            _voxelGridStack.Push(voxelGridPacket);
            _voxelListsStack.Push(voxelListsPacket);
            _needUpdateVoxelData = true;
        }

        /// <summary>
        /// Order of steps: IES texture (PS t3), instance data (VS/PS t2), light colors (VS t0, PS
        /// t4), fake colors (PS t10), voxel grid and lists (PS t5, t6).
        /// </summary>
        public void UpdateLights()
        {
            if (_needUpdateLightSources)
            {
                // The finally lowers the flag even when the builder throws, so a bad payload is
                // not retried every frame; the exception still leaves UpdateLights and skips the
                // later steps, whose flags stay raised for the next call.
                try
                {
                    UpdateLightSources();
                }
                finally
                {
                    _needUpdateLightSources = false;
                }
            }

            if (_needUpdateLightSourceInstances)
            {
                try
                {
                    UpdateLightSourceInstances();
                }
                finally
                {
                    _needUpdateLightSourceInstances = false;
                }
            }

            if (_needUpdateLightSourceColors)
            {
                try
                {
                    UpdateLightSourceColorResources();
                }
                finally
                {
                    _needUpdateLightSourceColors = false;
                }
            }

            if (_needUpdateFakeColors)
            {
                try
                {
                    UpdateFakeColorResources();
                }
                finally
                {
                    _needUpdateFakeColors = false;
                }
            }

            if (_needUpdateVoxelData)
            {
                try
                {
                    UpdateVoxelDataResources();
                }
                finally
                {
                    _needUpdateVoxelData = false;
                }
            }
        }

        private void UpdateVoxelDataResources()
        {
            // If either stack is empty the method returns before popping, so a lone packet stays
            // on its stack until a matching one arrives.
            if (_voxelGridStack.Count == 0)
            {
                return;
            }
            if (_voxelListsStack.Count == 0)
            {
                return;
            }
            var voxelGridPacket = (float[])_voxelGridStack.Pop();
            _voxelGridStack.Clear();
            var voxelListsPacket = (float[])_voxelListsStack.Pop();
            _voxelListsStack.Clear();

            // A null or empty packet on either side unbinds both voxel slots, so the shader never
            // sees a grid without its lists.
            if (voxelGridPacket == null
                || voxelGridPacket.Length == 0
                || voxelListsPacket == null
                || voxelListsPacket.Length == 0)
            {
                _deviceContext.PixelShader.SetShaderResource(5, null);
                _deviceContext.PixelShader.SetShaderResource(6, null);
                return;
            }

            // Each packet becomes a structured buffer of single floats; for example, 1200 floats
            // give a 4800-byte buffer with 1200 elements.
            var voxelGridBuffer = CreateStructuredBuffer(voxelGridPacket);
            var voxelGridSrv = new ShaderResourceView(_device, voxelGridBuffer);

            var voxelListsBuffer = CreateStructuredBuffer(voxelListsPacket);
            var voxelListsSrv = new ShaderResourceView(_device, voxelListsBuffer);

            _deviceContext.PixelShader.SetShaderResource(5, voxelGridSrv);
            _deviceContext.PixelShader.SetShaderResource(6, voxelListsSrv);

            // Only the local references are released here; Direct3D 11 keeps its own reference to
            // a bound view, so the data stays usable until the slot is rebound or cleared.
            voxelGridBuffer.Dispose();
            voxelGridBuffer = null;
            voxelGridSrv.Dispose();
            voxelGridSrv = null;

            voxelListsBuffer.Dispose();
            voxelListsBuffer = null;
            voxelListsSrv.Dispose();
            voxelListsSrv = null;
        }

        private void UpdateLightSourceColorResources()
        {
            if (_lightSourcesColorsStack.Count == 0)
            {
                return;
            }
            var colors = (Vector4[])_lightSourcesColorsStack.Pop();
            _lightSourcesColorsStack.Clear();

            // Null or empty colors unbind both slots that read light colors, VS t0 and PS t4.
            if (colors is null || colors.Length == 0)
            {
                _deviceContext.VertexShader.SetShaderResource(0, null);
                _deviceContext.PixelShader.SetShaderResource(4, null);
                return;
            }

            // The same view is bound to the vertex and the pixel stage, so both read one buffer.
            var buffer = Converters.CreateLightSrcInstanceColorsStructBuff(_device, colors);
            var srv = new ShaderResourceView(_device, buffer);

            _deviceContext.VertexShader.SetShaderResource(0, srv);
            _deviceContext.PixelShader.SetShaderResource(4, srv);

            buffer.Dispose();
            buffer = null;
            srv.Dispose();
            srv = null;
        }

        private void UpdateFakeColorResources()
        {
            if (_fakeColorsStack.Count == 0)
            {
                return;
            }
            var colors = (Vector4[])_fakeColorsStack.Pop();
            _fakeColorsStack.Clear();

            // Fake colors use only pixel slot 10, which is separate from the light color slots.
            if (colors is null || colors.Length == 0)
            {
                _deviceContext.PixelShader.SetShaderResource(10, null);
                return;
            }

            var buffer = Converters.CreateLightSrcInstanceColorsStructBuff(_device, colors);
            var srv = new ShaderResourceView(_device, buffer);

            _deviceContext.PixelShader.SetShaderResource(10, srv);

            buffer.Dispose();
            buffer = null;
            srv.Dispose();
            srv = null;
        }

        private void UpdateLightSources()
        {
            if (_iesStack.Count == 0)
            {
                return;
            }
            var data = (List<float[]>)_iesStack.Pop();
            _iesStack.Clear();

            // With no IES data the texture array in PS t3 is unbound rather than left holding
            // older data.
            if (data == null || data.Count == 0)
            {
                _deviceContext.PixelShader.SetShaderResource(3, null);
                return;
            }

            // One array slice per list entry, so slice i of the texture holds data[i].
            var t = CreateTex2DArrayFromData(data);
            var srv = new ShaderResourceView(_device, t);

            _deviceContext.PixelShader.SetShaderResource(3, srv);

            t.Dispose();
            t = null;
            srv.Dispose();
            srv = null;
        }

        private void UpdateLightSourceInstances()
        {
            if (_lightSourcesDataStack.Count == 0)
            {
                return;
            }
            var data = (List<float[]>)_lightSourcesDataStack.Pop();
            _lightSourcesDataStack.Clear();

            // An empty instance list unbinds slot 2 in both stages, matching the pair that gets
            // bound below.
            if (data is null || data.Count == 0)
            {
                _deviceContext.VertexShader.SetShaderResource(2, null);
                _deviceContext.PixelShader.SetShaderResource(2, null);
                return;
            }

            var buffer = CreateSpotLightSrcInstanceDataStructBuff(_device, data);
            var srv = new ShaderResourceView(_device, buffer);

            _deviceContext.VertexShader.SetShaderResource(2, srv);
            _deviceContext.PixelShader.SetShaderResource(2, srv);

            buffer.Dispose();
            buffer = null;
            srv.Dispose();
            srv = null;
        }

        /// <summary>
        /// The null and empty checks return null, but the only caller filters those cases out
        /// before calling.
        /// </summary>
        private Buffer CreateStructuredBuffer(float[] packet)
        {
            if (packet == null)
            {
                return null;
            }
            if (packet.Length == 0)
            {
                return null;
            }

            var bd = new BufferDescription()
            {
                BindFlags = BindFlags.ShaderResource,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.BufferStructured,
                Usage = ResourceUsage.Default,
                SizeInBytes = packet.Length * Marshal.SizeOf<float>(),
                StructureByteStride = Marshal.SizeOf<float>()
            };

            return Buffer.Create(_device, packet, bd);
        }

        /// <summary>
        /// Each float[] must hold 360 * 180 = 64800 floats, one per texel of an R32_Float slice.
        /// </summary>
        private Texture2D CreateTex2DArrayFromData(List<float[]> data)
        {
            if (data.Count == 0)
            {
                return null;
            }

            var td = new Texture2DDescription()
            {
                Width = 360,
                Height = 180,
                ArraySize = data.Count,
                BindFlags = BindFlags.ShaderResource,
                Usage = ResourceUsage.Default,
                CpuAccessFlags = CpuAccessFlags.None,
                Format = Format.R32_Float,
                MipLevels = 1,
                OptionFlags = ResourceOptionFlags.None,
                SampleDescription = new SampleDescription(1, 0)
            };
            var tex = new Texture2D(_device, td);
            // Sizes for one slice: 360 * 180 * 4 = 259200 bytes per slice and 360 * 4 = 1440 bytes
            // per row.
            var blockSize = 360 * 180 * Marshal.SizeOf<float>();
            var rowPitch = 360 * Marshal.SizeOf<float>(); // x size block (360) * sizeof(float)
            for (var i = 0; i < data.Count; i++)
            {
                using (var pointer = Helper.GetIntPtr(data[i]))
                {
                    using (var stream = new DataStream(pointer, blockSize, true, true))
                    {
                        var dataBox = new DataBox(stream.DataPointer, rowPitch, 1);
                        // With one mip level the subresource index for mip 0 of slice i is simply
                        // i, so each entry lands in its own slice.
                        _device.ImmediateContext.UpdateSubresource(dataBox,
                            tex,
                            Texture2D.CalculateSubResourceIndex(0, i, 1));
                    }
                }
            }

            return tex;
        }

        /// <summary>
        /// Packs k light blocks of n floats into one structured float buffer, with k and n as a
        /// two-float header the shader can read.
        /// </summary>
        private Buffer CreateSpotLightSrcInstanceDataStructBuff(Device device, List<float[]> data)
        {
            var k = data.Count;        // horizontal lines count
            var n = 0;                 // vertical lines count
            if (k > 0)
            {
                n = data[0].Length;
            }

            // Example: 3 lights of 16 floats each give 3 * 16 + 2 = 50 floats, with component c of
            // light j at index 2 + j * 16 + c.
            var packetSize = k * n + 2;      // + 2 (k - header + n - header)

            // The cached array is reused across calls of equal size, which avoids a new allocation
            // for each update.
            if (_colorsBuffer == null
                || _colorsBuffer.Length != packetSize)
            {
                _colorsBuffer = new float[packetSize];
            }

            var packet = _colorsBuffer;
            packet[0] = k;
            packet[1] = n;

            // Data is written row by row right after the two header floats; this relies on every
            // row having length n.
            var i = 2;              // header offset
            foreach (var srcData in data)
            {
                foreach (var colorComponent in srcData)
                {
                    packet[i++] = colorComponent;
                }
            }

            var bd = new BufferDescription()
            {
                BindFlags = BindFlags.ShaderResource,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.BufferStructured,
                Usage = ResourceUsage.Default,
                SizeInBytes = packetSize * Marshal.SizeOf<float>(),
                StructureByteStride = Marshal.SizeOf<float>()
            };

            // Buffer.Create copies the packet into the new GPU buffer, so reusing _colorsBuffer on
            // the next call does not change this buffer.
            return Buffer.Create(device, packet, bd);
        }
        /// <summary>
        /// Cancels pending work by lowering the flags, unbinds every slot this class binds, and
        /// empties all stacks; _colorsBuffer is kept for reuse.
        /// </summary>
        public void Clear()
        {
            _needUpdateFakeColors = false;
            _needUpdateLightSources = false;
            _needUpdateLightSourceColors = false;
            _needUpdateLightSourceInstances = false;
            _needUpdateVoxelData = false;

            _deviceContext.VertexShader.SetShaderResource(2, null);
            _deviceContext.PixelShader.SetShaderResource(2, null);
            _deviceContext.PixelShader.SetShaderResource(3, null);
            _deviceContext.PixelShader.SetShaderResource(10, null);
            _deviceContext.VertexShader.SetShaderResource(0, null);
            _deviceContext.PixelShader.SetShaderResource(4, null);
            _deviceContext.PixelShader.SetShaderResource(5, null);
            _deviceContext.PixelShader.SetShaderResource(6, null);

            // The stacks are emptied after the flags are lowered, so no later UpdateLights call
            // uploads data pushed before Clear.
            _lightSourcesColorsStack.Clear();
            _lightSourcesDataStack.Clear();
            _iesStack.Clear();
            _voxelGridStack.Clear();
            _voxelListsStack.Clear();
            _fakeColorsStack.Clear();
        }
    }
}
