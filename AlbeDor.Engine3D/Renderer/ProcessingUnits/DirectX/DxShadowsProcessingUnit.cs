/*
 * Renders per-light shadow maps. For each light in a requested list, it draws the scene six times,
 * once per cube-map face, into a 256 × 256 R32 float target, and copies each face into a tall
 * texture-array slice. It then binds the array to pixel-shader slot 9. Requests arrive through
 * UpdateShadows, which pushes onto a synchronized stack; UpdateShadowMaps consumes only the newest
 * list on its next call. The geometry comes from the RenderFrame's render tasks for three shadow
 * shader ids, drawn with simplified shadow-map programs.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Renderer.Core;
using AlbeDor.Engine3D.Renderer.Core.DirectX;
using AlbeDor.Engine3D.Renderer.Helpers.DirectX;
using AlbeDor.Engine3D.Renderer.Renderers.DirectX;
using AlbeDor.Engine3D.Renderer.ShadersManagement;
using AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;
using AlbeDor.Global;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Versioning;
using Device = SharpDX.Direct3D11.Device;
using Resource = SharpDX.Direct3D11.Resource;
using Rectangle = System.Drawing.Rectangle;
using FillMode = AlbeDor.CommonEntities.Enums.FillMode;
using CullMode = SharpDX.Direct3D11.CullMode;

namespace AlbeDor.Engine3D.Renderer.ProcessingUnits.DirectX
{
    public class DxShadowsProcessingUnit : IDisposable
    {
        private const int ShadowMapWidth = 256;
        private const int ShadowMapHeight = 256;
        private const int NumberOfCubeMapFaces = 6;
        private const int NumberOfCubeMapFacesX = 1;
        /// <summary>
        /// The faces are stacked vertically in one column, so a slice is 256 wide and 6 × 256 =
        /// 1536 tall.
        /// </summary>
        private const int NumberOfCubeMapFacesY = NumberOfCubeMapFaces;
        private const int CubeMapWidth = ShadowMapWidth;
        private const int CubeMapHeight = NumberOfCubeMapFaces * ShadowMapHeight;
        private const Format OutputFormat = Format.R32_Float;

        /// <summary>
        /// Half of this 2048 limit, 1024, becomes the array size. Each slice is 256 × 1536 × 4
        /// bytes = 1.5 MiB, so the array takes 1.5 GiB of video memory.
        /// </summary>
        private const int D3D11_REQ_TEXTURE2D_ARRAY_AXIS_DIMENSION = 2048;

        private readonly Dx11 _dx11;

        private readonly ShaderStorage _shaders;
        private readonly DxGraphicObjectStorage _graphicObjects;

        private RenderFrame _renderFrame;

        private Texture2D _shadowTexturesArray2D;
        private ShaderResourceView _shadowTexturesArray2DView;

        private Texture2D _shadowRenderTexture;
        private Texture2D _shadowDepthTexture;

        private RenderTargetView _shadowRenderView;
        private DepthStencilView _shadowDepthView;

        private readonly Stack _lightSourcesDataStack;
        private bool _needUpdateShadowTextures;

        /// <summary>
        /// Top-left pixel of each face inside a slice, used as the copy destination.
        /// </summary>
        private readonly Vector2[] _cubeMapFacesUpperLeftCorners;

        public DxShadowsProcessingUnit(Dx11 dx11, RenderFrame renderFrame, ShaderStorage shaders, DxGraphicObjectStorage graphicObjects)
        {
            _dx11 = dx11;

            _shaders = shaders;
            _graphicObjects = graphicObjects;

            _renderFrame = renderFrame;

            // Synchronized so that pushes, and the pop and clear in UpdateShadowMaps, each run
            // under the stack's lock.
            _lightSourcesDataStack = Stack.Synchronized(new Stack());

            _cubeMapFacesUpperLeftCorners = new Vector2[NumberOfCubeMapFacesY];

            // Face n lands at row n × 1/6 × 1536 = n × 256; face 3 starts at row 768.
            var faceYSize = 1.0f / NumberOfCubeMapFacesY;
            for (var faceIndex = 0; faceIndex < NumberOfCubeMapFacesY; faceIndex++)
            {
                _cubeMapFacesUpperLeftCorners[faceIndex] = new Vector2(0.0f, faceIndex * faceYSize * CubeMapHeight);
            }


            var sampleDescription = new SampleDescription(1, 0);

            // Destination array: one slice per light, readable by shaders only, and filled by
            // copies rather than rendered to directly.
            var colorTextureDescription = new Texture2DDescription
            {
                Format = OutputFormat,
                Width = ShadowMapWidth,
                Height = CubeMapHeight,
                ArraySize = D3D11_REQ_TEXTURE2D_ARRAY_AXIS_DIMENSION / 2,
                BindFlags = BindFlags.ShaderResource,
                Usage = ResourceUsage.Default,
                CpuAccessFlags = CpuAccessFlags.None,
                MipLevels = 1,
                OptionFlags = ResourceOptionFlags.None,
                SampleDescription = sampleDescription
            };

            _shadowTexturesArray2D = new Texture2D(_dx11.Device, colorTextureDescription);
            _shadowTexturesArray2DView = CreateShaderResourceView(_dx11.Device, _shadowTexturesArray2D);

            // Render target for a single face, the same size and format as one face region, so the
            // copy needs no source box.
            var renderTextureDescription = new Texture2DDescription
            {
                Format = OutputFormat,
                ArraySize = 1,
                MipLevels = 1,
                Width = ShadowMapWidth,
                Height = ShadowMapHeight,
                SampleDescription = sampleDescription,
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None
            };

            // Matching depth-stencil buffer, so each face is depth-tested on its own.
            var depthTextureDescription = new Texture2DDescription
            {
                Format = Format.D24_UNorm_S8_UInt,
                ArraySize = 1,
                MipLevels = 1,
                Width = ShadowMapWidth,
                Height = ShadowMapHeight,
                SampleDescription = sampleDescription,
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.DepthStencil,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None
            };

            _shadowRenderTexture = new Texture2D(_dx11.Device, renderTextureDescription);
            _shadowDepthTexture = new Texture2D(_dx11.Device, depthTextureDescription);
            _shadowRenderView = new RenderTargetView(_dx11.Device, _shadowRenderTexture);
            _shadowDepthView = new DepthStencilView(_dx11.Device, _shadowDepthTexture);
        }

        public void SetRenderFrame(RenderFrame renderFrame)
        {
            _renderFrame = renderFrame;
        }

        public void UpdateShadows(List<int> lightSourceIndexes)
        {
            // Each call stacks a full list. Only the last list pushed before UpdateShadowMaps runs
            // is drawn; the rest are cleared.
            _lightSourcesDataStack.Push(lightSourceIndexes);

            _needUpdateShadowTextures = true;
        }

        public void UpdateShadowMaps()
        {
            if (!_needUpdateShadowTextures)
            {
                return;
            }

            _needUpdateShadowTextures = false;

            // Slots 7, 8 and 9 are unbound before any early return, so they stay empty even when
            // nothing is drawn. Slot 9 is rebound to the new array at the end.
            _dx11.Context.PixelShader.SetShaderResource(9, null);
            _dx11.Context.PixelShader.SetShaderResource(7, null);
            _dx11.Context.PixelShader.SetShaderResource(8, null);

            if (_renderFrame == null)
            {
                return;
            }

            if (_shadowTexturesArray2D == null)
            {
                return;
            }

            if (_shadowTexturesArray2DView == null)
            {
                return;
            }

            if (_lightSourcesDataStack.Count <= 0)
            {
                return;
            }


            // Pop takes the newest request and Clear drops older ones. The flag was already reset,
            // so a list pushed after this point raises it again for the next call.
            var lightSourceIndexes = (List<int>)_lightSourcesDataStack.Pop();
            _lightSourcesDataStack.Clear();

            if (lightSourceIndexes == null || lightSourceIndexes.Count == 0)
            {
                return;
            }

            _graphicObjects.ProcessShadowRectangleRenderQueue();

            var currentIndex = 0;
            var renderTextureSubresourceIndex = 0;
            // Lights are drawn in list order, and a light's slice is its position in the list, not
            // its index value; the index itself is passed to the shaders.
            foreach (var lightSourceInstance in lightSourceIndexes.ToArray())
            {
                // With one mip level, CalculateSubResourceIndex(0, n, 1) is simply n, the nth
                // array slice.
                var colorTextureSubresourceIndex = Resource.CalculateSubResourceIndex(0, currentIndex++, 1);
                for (var cubeMapFaceIndex = 0; cubeMapFaceIndex < NumberOfCubeMapFaces; ++cubeMapFaceIndex)
                {
                    // The colour target is cleared to 1.0 and depth to 1.0, so texels that no
                    // geometry reaches keep 1.0.
                    _dx11.Context.ClearRenderTargetView(_shadowRenderView, Converters.ToSharpDxColor4(System.Numerics.Vector4.One));
                    _dx11.Context.ClearDepthStencilView(_shadowDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, 1.0f, 0);

                    _dx11.Context.OutputMerger.SetRenderTargets(_shadowDepthView, _shadowRenderView);

                    _dx11.Context.Rasterizer.SetViewport(0, 0, ShadowMapWidth, ShadowMapHeight);

                    // Lines, ordinary meshes and instanced meshes are drawn into the same target
                    // in turn, so the depth buffer resolves them together.
                    RenderSceneToShadowMap(lightSourceInstance, cubeMapFaceIndex,
                        ShaderId.ShadowMapLines, RenderPassId.ShadowsRenderingPass1);

                    RenderSceneToShadowMap(lightSourceInstance, cubeMapFaceIndex,
                   ShaderId.ShadowMap, RenderPassId.ShadowsRenderingPass1);

                    RenderSceneToShadowMap(lightSourceInstance, cubeMapFaceIndex,
                  ShaderId.ShadowMapInstanced, RenderPassId.ShadowsRenderingPass1);


                    // Copies the whole 256 × 256 face into slice n at its stacked offset; for
                    // example, face 2 goes to (0, 512).
                    _dx11.Context.CopySubresourceRegion(_shadowRenderTexture, renderTextureSubresourceIndex, null,
                        _shadowTexturesArray2D, colorTextureSubresourceIndex,
                        (int)_cubeMapFacesUpperLeftCorners[cubeMapFaceIndex].X, (int)_cubeMapFacesUpperLeftCorners[cubeMapFaceIndex].Y);



                    _dx11.Context.OutputMerger.SetRenderTargets(null, (RenderTargetView)null);
                }
            }

            _dx11.Context.PixelShader.SetShaderResource(9, _shadowTexturesArray2DView);

            Dispose();
        }

        private DxShaderProgram GetShaderProgram(ShaderId shaderId)
        {
            // The instanced task uses the instanced simple program; the lines and plain tasks both
            // use ShadowMapSimple.
            if (shaderId == ShaderId.ShadowMapInstanced)
            {
                return _shaders.GetShaderProgram(ShaderId.ShadowMapSimpleInstanced);
            }

            return _shaders.GetShaderProgram(ShaderId.ShadowMapSimple);
        }

        private void RenderSceneToShadowMap(int lightSourceInstanceIndex, int cubeMapFaceIndex, ShaderId shaderId, RenderPassId renderStage)
        {
            var shaderData = new ShaderData();

            // Parameters1.Y carries the light's index and Parameters4.W the face number, 0 to 5,
            // to the shadow shaders.
            shaderData.Parameters1.Y = lightSourceInstanceIndex;
            shaderData.Parameters4.W = cubeMapFaceIndex;

            // The task is chosen by the requested shader id, while the program drawing it comes
            // from GetShaderProgram.
            RenderTask renderTask = _renderFrame.RenderTasks[shaderId];
            var shaderProgram = GetShaderProgram(shaderId);

            // Back-face culling, clockwise front faces and solid fill, because only depth into R32
            // matters.
            var drawer = new SceneObjectsDrawer(_dx11, shaderProgram, shaderData, CullMode.Back,
                false, FillMode.Solid, false);

            renderTask.Perform(drawer, renderStage);
        }

        /// <summary>
        /// Disposes each view's underlying resource, then the view, then the texture field, and
        /// nulls the fields. Because the array fields become null, UpdateShadowMaps afterwards
        /// returns at its null checks.
        /// </summary>
        public void Dispose()
        {
            _shadowTexturesArray2DView?.Resource.Dispose();
            _shadowTexturesArray2DView?.Dispose();
            _shadowTexturesArray2DView = null;

            _shadowTexturesArray2D?.Dispose();
            _shadowTexturesArray2D = null;

            _shadowRenderView?.Resource?.Dispose();
            _shadowRenderView?.Dispose();
            _shadowRenderView = null;

            _shadowRenderTexture?.Dispose();
            _shadowRenderTexture = null;

            _shadowDepthView?.Resource?.Dispose();
            _shadowDepthView?.Dispose();
            _shadowDepthView = null;

            _shadowDepthTexture?.Dispose();
            _shadowDepthTexture = null;
        }

        /// <summary>
        /// Copies one slice into a CPU-readable staging texture, reads it row by row into floats,
        /// and saves it as a grey-scale image named ShadowMap plus the slice number.
        /// </summary>
        private void DumpShadowMapToBitmap(int shadowMapIndex)
        {
            var bitmap = new Bitmap(ShadowMapWidth, CubeMapHeight, PixelFormat.Format32bppArgb);
            var bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            var stagingTextureDescription = new Texture2DDescription
            {
                Width = ShadowMapWidth,
                Height = CubeMapHeight,
                MipLevels = 1,
                ArraySize = 1,
                Format = OutputFormat,
                Usage = ResourceUsage.Staging,
                SampleDescription = new SampleDescription(1, 0),
                BindFlags = BindFlags.None,
                CpuAccessFlags = CpuAccessFlags.Read,
                OptionFlags = ResourceOptionFlags.None
            };

            var stagingTexture = new Texture2D(_dx11.Device, stagingTextureDescription);

            // The source is slice shadowMapIndex of the array; the staging texture has a single
            // subresource, 0.
            var sourceResourceIndex = Resource.CalculateSubResourceIndex(0, shadowMapIndex, 1);
            var destinationResourceIndex = Resource.CalculateSubResourceIndex(0, 0, 0);

            _dx11.Context.CopySubresourceRegion(_shadowTexturesArray2D, sourceResourceIndex, null, stagingTexture, destinationResourceIndex);

            var dataBox = _dx11.Context.MapSubresource(stagingTexture, 0, MapMode.Read, SharpDX.Direct3D11.MapFlags.None);

            var buffer = new float[ShadowMapWidth * CubeMapHeight];
            try
            {
                var sourcePointer = dataBox.DataPointer;
                var managedPointer = Helper.GetIntPtr(buffer);
                var scan0Pointer = bitmapData.Scan0;
                // Copies row by row, because RowPitch can be larger than 256 * 4 bytes. The
                // managed pointer steps by one packed row of 256 floats.
                for (var i = 0; i < CubeMapHeight; ++i)
                {
                    Utilities.CopyMemory(managedPointer, sourcePointer, ShadowMapWidth * sizeof(float));
                    sourcePointer = IntPtr.Add(sourcePointer, dataBox.RowPitch);
                    managedPointer = IntPtr.Add(managedPointer, ShadowMapWidth * sizeof(float));
                    scan0Pointer = IntPtr.Add(scan0Pointer, bitmapData.Stride);
                }
            }
            finally
            {
                bitmap.UnlockBits(bitmapData);
            }

            for (var x = 0; x < ShadowMapWidth; ++x)
            {
                for (var y = 0; y < CubeMapHeight; ++y)
                {
                    var index = ShadowMapWidth * y + x;
                    // Depths from 0 to 1 map to 0 to 255 by truncation: the cleared 1.0 gives
                    // white 255, and 0.5 gives 127.
                    var value = 255.0f * buffer[index];
                    var color = System.Drawing.Color.FromArgb((int)value, (int)value, (int)value);
                    bitmap.SetPixel(x, y, color);
                }
            }

            bitmap.Save("ShadowMap" +  shadowMapIndex +".PNG");
            stagingTexture.Dispose();
        }

        /// <summary>
        /// A null resource yields a null view instead of throwing.
        /// </summary>
        private static ShaderResourceView CreateShaderResourceView(Device device, Resource shaderResource)
        {
            if (shaderResource == null)
            {
                return null;
            }

            return new ShaderResourceView(device, shaderResource);
        }
    }
}
