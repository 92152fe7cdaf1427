using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using Device = SharpDX.Direct3D11.Device;

namespace AlbeDor.Engine3D.Renderer.Core.DirectX
{
    /// <summary>
    /// Rasterizer and blend state of one drawn object. The drawers copy the descriptions and
    /// override fill, cull and depth bias per object, so these are the bases. Every state is
    /// made for its owner and released in Dispose.
    /// </summary>
    public class DxRenderState : IDisposable
    {
        public RasterizerState RasterizerState { get; }

        public BlendState BlendState { get; }

        public RawColor4 BlendFactor { get; }

        public int BlendSampleMask { get; }

        private DxRenderState(Device device, CullMode cullMode, BlendOption sourceBlend, BlendOption destinationBlend)
        {
            var rasterizerDescription = RasterizerStateDescription.Default();
            rasterizerDescription.CullMode = cullMode;
            RasterizerState = new RasterizerState(device, rasterizerDescription);

            var blendDescription = BlendStateDescription.Default();
            blendDescription.RenderTarget[0].IsBlendEnabled = true;
            blendDescription.RenderTarget[0].SourceBlend = sourceBlend;
            blendDescription.RenderTarget[0].DestinationBlend = destinationBlend;
            blendDescription.RenderTarget[0].BlendOperation = BlendOperation.Add;
            blendDescription.RenderTarget[0].SourceAlphaBlend = BlendOption.One;
            blendDescription.RenderTarget[0].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
            blendDescription.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
            blendDescription.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;
            BlendState = new BlendState(device, blendDescription);

            BlendFactor = new RawColor4(0, 0, 0, 0);
            BlendSampleMask = -1;
        }

        /// <summary>
        /// Alpha blending, back faces culled: scene meshes and most helpers.
        /// </summary>
        public static DxRenderState Transparent(Device device) =>
            new(device, CullMode.Back, BlendOption.SourceAlpha, BlendOption.InverseSourceAlpha);

        /// <summary>
        /// Alpha blending with both faces drawn, so handles show from any side.
        /// </summary>
        public static DxRenderState Gizmo(Device device) =>
            new(device, CullMode.None, BlendOption.SourceAlpha, BlendOption.InverseSourceAlpha);

        /// <summary>
        /// Additive blending, so overlapping voxels add up their light.
        /// </summary>
        public static DxRenderState Voxel(Device device) =>
            new(device, CullMode.None, BlendOption.One, BlendOption.One);

        public void Dispose()
        {
            RasterizerState?.Dispose();
            BlendState?.Dispose();
        }
    }
}
