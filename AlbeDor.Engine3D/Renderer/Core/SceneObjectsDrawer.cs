/*
 * Draws DxLod geometry with a material, two textures and an instance buffer, using one shader
 * program and rasterizer settings fixed when the drawer is created. Callers bind the program once
 * through UseShaderProgram, as RenderTask.Perform does, then call Draw per object; Draw does not
 * bind the program itself. Each Draw builds the rasterizer state, sets blending for the pass, and
 * uploads material and 2D-mode values through the shared shader data. It then binds buffers and
 * textures, attaches the earlier pass outputs the pass reads, and issues one indexed, instanced
 * draw.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Renderer.Core.DirectX;
using AlbeDor.Engine3D.Renderer.Resources;
using AlbeDor.Engine3D.Renderer.ShadersManagement;
using AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;
using SharpDX.Direct3D11;
using BlendState = SharpDX.Direct3D11.BlendState;
using CullMode = SharpDX.Direct3D11.CullMode;
using FillMode = AlbeDor.CommonEntities.Enums.FillMode;

namespace AlbeDor.Engine3D.Renderer.Core
{
    public class SceneObjectsDrawer
    {
        /// <summary>
        /// Passes whose output overwrites the target because blending on render target 0 is
        /// switched off; other passes bind the geometry's blend state as it is.
        /// </summary>
        private static readonly HashSet<RenderPassId> RenderStagesWithNoBlendEnabled =
        [
            RenderPassId.HorizBlurOfGlowTextureRenderingPass,
            RenderPassId.ScreenShotHorizBlurOfGlowTextureRenderingPass,
            RenderPassId.VertBlurOfGlowTextureRenderingPass,
            RenderPassId.ScreenShotVertBlurOfGlowTextureRenderingPass,
            RenderPassId.CompositingOfOutliningTextureRenderingPass,
            RenderPassId.UpSamplingOfGlowTextureRenderingPass,
            RenderPassId.FinalRenderingPass,
            RenderPassId.ScreenShotFinalRenderingPass,
            RenderPassId.BlackSelectedObjectsOutliningRenderingPass,
            RenderPassId.SelectedObjectsOutliningRenderingPass0,
            RenderPassId.SelectedObjectsOutliningRenderingPass1,
            RenderPassId.SelectedObjectsIndicesRenderingPass0,
            RenderPassId.SelectedObjectsIndicesRenderingPass1,
            RenderPassId.ScreenShotUpSamplingOfGlowTextureRenderingPass,
            RenderPassId.ScreenShotCompositingOfOutliningTextureRenderingPass,
            RenderPassId.ScreenShotBlackSelectedObjectsOutliningRenderingPass,
            RenderPassId.ScreenShotSelectedObjectsOutliningRenderingPass,
        ];

        private readonly Dx11 _dx11;
        private readonly DxShaderProgram _shaderProgram;
        /// <summary>
        /// Each Draw writes into it before the constant buffer uploads; fields Draw does not set
        /// keep the value passed to the constructor.
        /// </summary>
        private ShaderData _shaderData;

        /// <summary>
        /// Fixed for the drawer's lifetime; these values override the geometry's own rasterizer
        /// description on every draw.
        /// </summary>
        private readonly CullMode _cullMode;
        private readonly bool _isFrontCounterClockwise;
        private readonly FillMode _fillMode;
        private readonly bool _is2DMode;

        public SceneObjectsDrawer(Dx11 dx11, DxShaderProgram shaderProgram,
            ShaderData shaderData,
            CullMode cullMode, bool isFrontCounterClockwise, FillMode fillMode, bool is2DMode)
        {
            _dx11 = dx11;
            _shaderProgram = shaderProgram;
            _shaderData = shaderData;
            _cullMode = cullMode;
            _isFrontCounterClockwise = isFrontCounterClockwise;
            _fillMode = fillMode;
            _is2DMode = is2DMode;
        }

        /// <summary>
        /// Binds the shader program with the given sampling type; RenderTask.Perform calls it with
        /// Wrap before its draw calls.
        /// </summary>
        public void UseShaderProgram(SamplingType samplingType)
        {
            _shaderProgram.Use(_dx11.Context, samplingType);
        }

        public void Draw(DxLod geometry, DxMaterial material,
            ShaderResourceView diffuseTexture2DView, ShaderResourceView opacityTexture2DView,
            VertexBufferBinding instanceBufferBinding, int instanceCount,
            RenderPassId renderStage)
        {
            var renderState = geometry.RenderState;

            var rastDesc = geometry.RenderState.RasterizerState.Description;
            // Only Wireframe maps to wireframe fill; any other FillMode value gives solid.
            rastDesc.FillMode = _fillMode == FillMode.Wireframe ? SharpDX.Direct3D11.FillMode.Wireframe : SharpDX.Direct3D11.FillMode.Solid;
            rastDesc.CullMode = _cullMode;
            rastDesc.IsFrontCounterClockwise = _isFrontCounterClockwise;
            // A new RasterizerState is created on every draw and is released when the draw ends.
            using var rasterizerState = new RasterizerState(_dx11.Device, rastDesc);
            _dx11.Context.Rasterizer.State = rasterizerState;

            // Only these passes build a new blend state. It is copied from the geometry's
            // description with blending on target 0 off and is set with the geometry's blend
            // factor and sample mask. The else branch binds the stored state without passing
            // factor or mask.
            if (RenderStagesWithNoBlendEnabled.Contains(renderStage))
            {
                var blendStateDesc = renderState.BlendState.Description;
                blendStateDesc.RenderTarget[0].IsBlendEnabled = false;
                using var dynamicBlendState = new BlendState(_dx11.Device, blendStateDesc);
                _dx11.Context.OutputMerger.SetBlendState(
                    dynamicBlendState,
                    renderState.BlendFactor,
                    renderState.BlendSampleMask);
            }
            else
            {
                _dx11.Context.OutputMerger.SetBlendState(renderState.BlendState);
            }

            // 1 in 2D mode and 0 otherwise, uploaded together with the material values below.
            _shaderData.Parameters0.W = _is2DMode ? 1 : 0;

            _shaderData.ModelAmbient = material.Ambient;
            _shaderData.ModelDiffuse = material.Diffuse;
            _shaderData.ModelSpecular = material.Specular;
            _shaderData.Parameters1.W = material.Shiness;
            _shaderData.ModelKeyColor = material.KeyColor;
            _shaderProgram.UpdateVertexShaderConstantBuffer(_dx11.Context, ref _shaderData);
            _shaderProgram.UpdatePixelShaderConstantBuffer(_dx11.Context, ref _shaderData);
            // Sampler slot 0 is set from each material's sampling type, after the program was
            // bound with the type passed to UseShaderProgram.
            _shaderProgram.SetPixelShaderDiffuseTextureSampler(0, _dx11.Context, material.DiffuseTextureSamplingType);

            // The input layout comes from the shader program, not the geometry. Slot 0 holds
            // per-vertex data, slot 1 the instances, and indices are 32-bit unsigned.
            var inputLayout = _shaderProgram.GetInputLayout();
            _dx11.Context.InputAssembler.InputLayout = inputLayout;
            _dx11.Context.InputAssembler.PrimitiveTopology = geometry.PrimitiveTopology;
            _dx11.Context.InputAssembler.SetVertexBuffers(0, geometry.VertexBufferBinding);
            _dx11.Context.InputAssembler.SetVertexBuffers(1, instanceBufferBinding);
            _dx11.Context.InputAssembler.SetIndexBuffer(geometry.IndexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);

            // Diffuse texture goes in slot 0 and opacity texture in slot 1, before the
            // pass-specific bindings.
            _dx11.Context.PixelShader.SetShaderResource(0, diffuseTexture2DView);
            _dx11.Context.PixelShader.SetShaderResource(1, opacityTexture2DView);
            
            // Binds render targets of earlier passes that the pass reads. The outlining and index
            // passes, the up-sampling pass and any unlisted pass bind nothing extra here.
            switch (renderStage)
            {
                case RenderPassId.HorizBlurOfGlowTextureRenderingPass:
                    _dx11.SetLowResBufferTextureAsShaderResource();
                    break;

                case RenderPassId.ScreenShotHorizBlurOfGlowTextureRenderingPass:
                    _dx11.SetScreenShotLowResBufferTextureAsShaderResource();
                    break;

                case RenderPassId.VertBlurOfGlowTextureRenderingPass:
                    _dx11.SetHorizBlurBufferTextureAsShaderResource();
                    break;

                case RenderPassId.ScreenShotVertBlurOfGlowTextureRenderingPass:
                    _dx11.SetScreenShotHorizBlurBufferTextureAsShaderResource();
                    break;

                case RenderPassId.BlackSelectedObjectsOutliningRenderingPass:
                    _dx11.SetSelectionBufferTextureAsShaderResource();
                    break;

                case RenderPassId.FinalRenderingPass:
                    _dx11.SetVertBlurBufferTextureAsShaderResource();
                    _dx11.SetBackBufferTextureAsShaderResource();
                    break;

                case RenderPassId.ScreenShotFinalRenderingPass:
                    _dx11.SetScreenShotVertBlurBufferTextureAsShaderResource();
                    _dx11.SetScreenShotBackBufferTextureAsShaderResource();
                    break;

                case RenderPassId.CompositingOfOutliningTextureRenderingPass:
                    _dx11.SetOutliningBufferTextureAsShaderResource();
                    break;

                case RenderPassId.UpSamplingOfGlowTextureRenderingPass:
                case RenderPassId.SelectedObjectsOutliningRenderingPass0:
                case RenderPassId.SelectedObjectsOutliningRenderingPass1:
                case RenderPassId.SelectedObjectsIndicesRenderingPass0:
                case RenderPassId.SelectedObjectsIndicesRenderingPass1:
                    break;
            }

            // Draws geometry.IndexCountPerInstance indices for each of instanceCount instances,
            // starting at index, base vertex and instance 0; the caller supplies the instance
            // count, not the geometry.
            _dx11.Context.DrawIndexedInstanced(geometry.IndexCountPerInstance, instanceCount, 0, 0, 0);
        }
    }
}
