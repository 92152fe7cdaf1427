/*
 * Issues one indexed, instanced Direct3D 11 draw for a DxGraphicObject, taking almost all pipeline
 * state from the object itself. Draw first drops objects that should not appear in the viewport
 * being rendered, unless the pass is one of the special stages. It then builds rasterizer and
 * blend states from the object's render state and selects a shader program for the object's shader
 * and the pass. Next it uploads material values through the shared shader data, binds buffers and
 * textures, attaches the earlier pass outputs that the pass reads, and draws. The shader data
 * given to the constructor or to SetShaderData is reused, and each Draw overwrites part of it.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Renderer.Core.DirectX;
using AlbeDor.Engine3D.Renderer.ShadersManagement;
using AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;
using AlbeDor.Engine3D.Renderer.Storages.DirectX;
using SharpDX.Direct3D11;
using BlendState = SharpDX.Direct3D11.BlendState;
using CullMode = SharpDX.Direct3D11.CullMode;
using FillMode = AlbeDor.CommonEntities.Enums.FillMode;

namespace AlbeDor.Engine3D.Renderer.Core
{
    public class GraphicObjectsDrawer
    {
        /// <summary>
        /// Draw skips the viewport visibility test for these passes. Their objects are drawn even
        /// when the rendered viewport is null or the object would otherwise be hidden in that
        /// viewport.
        /// </summary>
        private static readonly HashSet<RenderPassId> SpecialRenderStages =
        [
            RenderPassId.HorizBlurOfGlowTextureRenderingPass,
            RenderPassId.ScreenShotHorizBlurOfGlowTextureRenderingPass,
            RenderPassId.UpSamplingOfGlowTextureRenderingPass,
            RenderPassId.VertBlurOfGlowTextureRenderingPass,
            RenderPassId.ScreenShotVertBlurOfGlowTextureRenderingPass,
            RenderPassId.SelectedObjectsOutliningRenderingPass1,
            RenderPassId.SelectedObjectsIndicesRenderingPass1,
            RenderPassId.BlackSelectedObjectsOutliningRenderingPass,
            RenderPassId.FinalRenderingPass,
            RenderPassId.ScreenShotFinalRenderingPass,
            RenderPassId.CompositingOfOutliningTextureRenderingPass,
            RenderPassId.SelectedObjectsOutliningRenderingPass0,
            RenderPassId.SelectedObjectsIndicesRenderingPass0,
            RenderPassId.PointOpaqueOrTransparentPass,
            RenderPassId.PointSelectionMaskPass,
            RenderPassId.PointSelectionOutliningPass,
            RenderPassId.ScreenShotUpSamplingOfGlowTextureRenderingPass,
            RenderPassId.ScreenShotCompositingOfOutliningTextureRenderingPass,
            RenderPassId.ScreenShotBlackSelectedObjectsOutliningRenderingPass,
            RenderPassId.ScreenShotSelectedObjectsOutliningRenderingPass,
            RenderPassId.BackgroundRenderingPass,
            RenderPassId.OverlayRenderingPass,
        ];

        /// <summary>
        /// Passes in which blending on render target 0 is switched off, so their output overwrites
        /// the target. The point, background and overlay passes are special stages but are not
        /// listed here, so they keep the object's blend setting.
        /// </summary>
        private static readonly HashSet<RenderPassId> RenderStagesWithNoBlendEnabled =
        [
            RenderPassId.SelectedObjectsOutliningRenderingPass0,
            RenderPassId.SelectedObjectsOutliningRenderingPass1,
            RenderPassId.SelectedObjectsIndicesRenderingPass0,
            RenderPassId.SelectedObjectsIndicesRenderingPass1,
            RenderPassId.BlackSelectedObjectsOutliningRenderingPass,
            RenderPassId.HorizBlurOfGlowTextureRenderingPass,
            RenderPassId.ScreenShotHorizBlurOfGlowTextureRenderingPass,
            RenderPassId.VertBlurOfGlowTextureRenderingPass,
            RenderPassId.ScreenShotVertBlurOfGlowTextureRenderingPass,
            RenderPassId.CompositingOfOutliningTextureRenderingPass,
            RenderPassId.UpSamplingOfGlowTextureRenderingPass,
            RenderPassId.FinalRenderingPass,
            RenderPassId.ScreenShotFinalRenderingPass,
            RenderPassId.ScreenShotUpSamplingOfGlowTextureRenderingPass,
            RenderPassId.ScreenShotCompositingOfOutliningTextureRenderingPass,
            RenderPassId.ScreenShotBlackSelectedObjectsOutliningRenderingPass,
            RenderPassId.ScreenShotSelectedObjectsOutliningRenderingPass
        ];

        private readonly Dx11 _dx11;
        private readonly ShaderStorage _shaders;
        /// <summary>
        /// Not readonly because SetShaderData replaces it. Draw writes material fields into it
        /// before each constant buffer upload; fields Draw does not write keep the last value
        /// given.
        /// </summary>
        private ShaderData _shaderData;

        public GraphicObjectsDrawer(Dx11 dx11, ShaderStorage shaders, ShaderData shaderData)
        {
            _dx11 = dx11;
            _shaders = shaders;
            _shaderData = shaderData;
        }

        /// <summary>
        /// Visibility test for ordinary passes, checked in order. A null viewport hides everything,
        /// and 3D-entity shaders are hidden in a 2D viewport even when it is the current one. The
        /// current viewport shows everything else, and other viewports show all but the two named
        /// objects. Example: a GIZMO_COMPONENT in viewport 2 returns false while viewport 1 is
        /// current, and true once viewport 2 is current.
        /// </summary>
        private static bool DrawingNeeded(DxGraphicObject graphicObject, ViewPort renderedViewport, int currentViewportId)
        {
            if (renderedViewport == null) return false;

            if (graphicObject.ShaderId == ShaderId.Shader3DEntity &&
                renderedViewport.Is2DMode())
            {
                return false;
            }

            if (currentViewportId == renderedViewport.GetId())
            {
                return true;
            }

            if (graphicObject.Name == "BASE_VISUAL_FRAME" ||
                graphicObject.Name == "GIZMO_COMPONENT")
            {
                return false;
            }

            return true;
        }

        public void Draw(DxGraphicObject graphicObject, ViewPort renderedViewport, RenderPassId renderStage, int currentViewportId)
        {
            // Special stages never reach DrawingNeeded, so its null viewport check does not apply
            // to them.
            if (!SpecialRenderStages.Contains(renderStage) &&
                !DrawingNeeded(graphicObject, renderedViewport, currentViewportId))
            {
                return;
            }

            // Starts from the object's base rasterizer description and overrides fill mode,
            // culling and winding with the object's own values.
            var rastDesc = graphicObject.RenderState.RasterizerState.Description;
            rastDesc.FillMode = graphicObject.FillMode;
            rastDesc.CullMode = graphicObject.CullMode;
            rastDesc.IsFrontCounterClockwise = graphicObject.IsFrontCounterClockwise;
            // A zero bias leaves whatever bias the base description already holds.
            if (graphicObject.DepthBias != 0) rastDesc.DepthBias = graphicObject.DepthBias; //Used to shift slightly a polygon towards the viewer
            // A new RasterizerState is created on every draw and disposed right after binding.
            var dynamicRasterizerState = new RasterizerState(_dx11.Device, rastDesc);
            _dx11.Context.Rasterizer.State = dynamicRasterizerState;
            dynamicRasterizerState.Dispose();

            // A new blend state is built on every draw from the base description, and blending on
            // target 0 is turned off for the listed stages. The blend factor and sample mask
            // always come from the object's render state.
            var baseBlendState = graphicObject.RenderState.BlendState;
            var factor = graphicObject.RenderState.BlendFactor;
            var mask = graphicObject.RenderState.BlendSampleMask;
            var blendStateDesc = baseBlendState.Description;
            if (RenderStagesWithNoBlendEnabled.Contains(renderStage))
            {
                blendStateDesc.RenderTarget[0].IsBlendEnabled = false;
            }
            var dynamicBlendState = new BlendState(_dx11.Device, blendStateDesc);
            _dx11.Context.OutputMerger.SetBlendState(dynamicBlendState, factor, mask);
            dynamicBlendState.Dispose();

            var shaderId = graphicObject.ShaderId;
            var samplingType = graphicObject.DiffuseTextureSamplingType;
            // The program depends on the object's shader and on the pass. The fill mode argument
            // is always Solid, whatever the object's FillMode; that value only reaches the
            // rasterizer state.
            var shaderProgram = ShaderProgramSelector.GetShaderProgram(shaderId, _shaders, renderStage, FillMode.Solid);
            shaderProgram.Use(_dx11.Context, samplingType);

            // Material values must be written into the shared shader data before the two Update
            // calls, which upload it to the vertex and pixel shader constant buffers.
            _shaderData.ModelAmbient = graphicObject.Ambient;
            _shaderData.ModelDiffuse = graphicObject.Diffuse;
            _shaderData.ModelSpecular = graphicObject.Specular;
            _shaderData.Parameters1.W = graphicObject.Shiness;
            _shaderData.ModelKeyColor = graphicObject.KeyColor;
            shaderProgram.UpdateVertexShaderConstantBuffer(_dx11.Context, ref _shaderData);
            shaderProgram.UpdatePixelShaderConstantBuffer(_dx11.Context, ref _shaderData);

            // Slot 0 carries per-vertex data and slot 1 per-instance data; indices are read as
            // 32-bit unsigned integers from offset 0.
            _dx11.Context.InputAssembler.InputLayout = graphicObject.InputLayout;
            _dx11.Context.InputAssembler.PrimitiveTopology = graphicObject.PrimitiveTopology;
            _dx11.Context.InputAssembler.SetVertexBuffers(0, graphicObject.VertexBufferBinding);
            _dx11.Context.InputAssembler.SetVertexBuffers(1, graphicObject.InstanceBufferBinding);
            _dx11.Context.InputAssembler.SetIndexBuffer(graphicObject.IndexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);

            // The object's diffuse texture goes to pixel shader slot 0 before the pass-specific
            // bindings below.
            _dx11.Context.PixelShader.SetShaderResource(0, graphicObject.DiffuseTexture2DView);


            // Post-processing passes read render targets of earlier passes. The horizontal blur
            // reads the low-resolution buffer and the vertical blur reads the horizontal blur
            // result. The final pass reads the vertical blur result and the back buffer.
            // Screenshot passes use their own buffers, and unlisted passes and the empty cases
            // bind nothing extra.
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

                // The second outlining and index passes read copies of the outlining and selection
                // buffers, while the black outlining pass reads the selection buffer itself.
                case RenderPassId.SelectedObjectsOutliningRenderingPass1:
                    _dx11.SetOutliningBufferTextureCopyAsShaderResource();
                    break;

                case RenderPassId.SelectedObjectsIndicesRenderingPass1:
                    _dx11.SetSelectionBufferTextureCopyAsShaderResource();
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
                case RenderPassId.SelectedObjectsIndicesRenderingPass0:
                    break;
            }

            // Draws IndexCountPerInstance indices for each of InstanceCount instances, starting at
            // index 0, base vertex 0 and instance 0.
            _dx11.Context.DrawIndexedInstanced(graphicObject.IndexCountPerInstance, graphicObject.InstanceCount, 0, 0, 0);
        }

        /// <summary>
        /// Replaces the shader data used by later Draw calls; the next Draw overwrites its material
        /// fields and keeps the rest.
        /// </summary>
        public void SetShaderData(ShaderData shaderData)
        {
            _shaderData = shaderData;
        }
    }
}
