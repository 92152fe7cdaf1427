/*
 * Drives one DirectX 11 frame at a time, with the calls in a fixed order. Begin applies any
 * pending resize, processes queued object, light and shadow updates, clears the final depth buffer
 * and opens Direct2D drawing. Render runs once per viewport: it clears that viewport's
 * intermediate targets, then draws sky, grids, glow, scene objects, selection outlines, frames,
 * gizmos and the label into that viewport's rectangle of the shared final buffer. End closes
 * Direct2D drawing, takes any requested capture and presents. Setters and per-pass camera updates
 * all write one shared ShaderData, which every drawer receives.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.Engine3D.Core.ViewportsManagement;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.GUI;
using AlbeDor.Engine3D.Entities.Rectangles;
using AlbeDor.Engine3D.Renderer.Core;
using AlbeDor.Engine3D.Renderer.Core.DirectX;
using AlbeDor.Engine3D.Renderer.ProcessingUnits.DirectX;
using AlbeDor.Engine3D.Renderer.ShadersManagement;
using AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;
using AlbeDor.Engine3D.Renderer.Storages.DirectX;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.Interfaces;
using AlbeDor.Mathematics;
using NLog;
using SharpDX;
using SharpDX.DirectWrite;
using SharpDX.Direct2D1;
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using System.Linq;
using CullMode = SharpDX.Direct3D11.CullMode;
using FillMode = AlbeDor.CommonEntities.Enums.FillMode;
using Bitmap = System.Drawing.Bitmap;
using Matrix4x4 = System.Numerics.Matrix4x4;
using Device = SharpDX.Direct3D11.Device;
using Color = SharpDX.Color;
using Vector2 = System.Numerics.Vector2;
using Vector3 = System.Numerics.Vector3;
using Vector4 = System.Numerics.Vector4;

namespace AlbeDor.Engine3D.Renderer.Renderers.DirectX
{
    /// <summary>
    /// Init must succeed before any other instance method is used, because the storage, light unit,
    /// shaders and Dx11 wrapper are all created there. Dispose releases the Dx11 wrapper, the
    /// shaders, the shadow unit, both capture bitmaps and the label text resources.
    /// </summary>
    public class DxRenderer: IDisposable
    {
        /// <summary>
        /// Holds the tick count taken at the end of Begin. End subtracts it from the current ticks
        /// to produce RenderTime.
        /// </summary>
        private long _frameStartTime = 0;

        /// <summary>
        /// SetSize ignores non-positive sizes, so the constructor queues a 1×1 size that is valid
        /// until the host sets the real one.
        /// </summary>
        private const int DefaultWidth = 1;
        private const int DefaultHeight = 1;
        /// <summary>
        /// The same face and size are used for viewport labels, ruler labels and scale labels;
        /// DirectWrite reads the size in device-independent pixels.
        /// </summary>
        private const string ViewportLabelsFontName = "Segoe UI";
        private const int ViewportLabelsFontSize = 13;

        /// <summary>
        /// Created in Init. It owns the device, the context, every render target used by the passes
        /// below and the Direct2D and DirectWrite objects.
        /// </summary>
        private Dx11 _dx11;
        private DxGraphicObjectStorage _graphicObjectStorage;
        private DxLightsProcessingUnit _lightsProcessingUnit;
        private DxShadowsProcessingUnit _shadowsProcessingUnit;
        private ShaderStorage _shaders;
        private ShaderData _shaderData;
        private ViewportsManager _viewportsManager;
        private IVclManager _vclManager;

        /// <summary>
        /// Set by the Request methods and cleared once the matching capture has been taken, so each
        /// request yields one capture.
        /// </summary>
        private bool _needFinalBufferScreenCapture;
        private bool _needActiveViewportSceneScreenCapture;

        /// <summary>
        /// Passed to Present in SwapBuffers: 0 in developing mode and 1 otherwise.
        /// </summary>
        private readonly int _vSyncParam;

        /// <summary>
        /// Supplies the render tasks keyed by shader id and the selection flag. It is replaced by
        /// SetRenderFrame and again on every Render call. The scene passes return early while it is
        /// null.
        /// </summary>
        private RenderFrame _renderFrame;

        /// <summary>
        /// While true, UpdateShadows neither rebuilds nor refreshes shadow maps, and
        /// UpdateCommonShaderData writes 0 into the shadow flag.
        /// </summary>
        private bool _transformationMode = false;

        /// <summary>
        /// Tasks with these shader ids are drawn into the glow texture. All other tasks only fill
        /// the low-resolution depth prepass, so the glow can be hidden behind them.
        /// </summary>
        private readonly HashSet<ShaderId> _glowSet;

        /// <summary>
        /// These brushes are rebuilt from the current Direct2D render target in
        /// InitViewportLabelsTextRendering after every buffer resize.
        /// </summary>
        private SolidColorBrush _viewportLabelsColorBrush;
        private SolidColorBrush _rulerLabelColorBrush;
        private SolidColorBrush _rulerLineBrush;

        /// <summary>
        /// Shared by viewport labels and ruler labels; it is rebuilt together with the brushes.
        /// </summary>
        private TextFormat _viewportLabelsTextFormat;

        /// <summary>
        /// Its signature matches the three-argument RenderSceneObjects overload.
        /// </summary>
        private delegate void RenderingOperation(ViewPort renderedViewport, Dictionary<ShaderId, RenderTask> renderTasks, RenderPassId renderStage);

        /// <summary>
        /// The pending window size. SetSize writes it and Resize applies it at the start of the
        /// next Begin.
        /// </summary>
        private int _newWidth;
        private int _newHeight;

        private bool _needResize = false;

        /// <summary>
        /// The applied and requested screenshot sizes. SetScreenShotSize writes the requested pair,
        /// and ResizeScreenShot copies it over and resizes the screenshot targets each time a
        /// screenshot is rendered.
        /// </summary>
        private int _screenShotWidth;
        private int _screenShotHeight;
        private int _newScreenShotWidth;
        private int _newScreenShotHeight;

        /// <summary>
        /// The applied back buffer size in pixels. It stays 0 until the first Begin runs Resize, so
        /// SetWindow called before that passes 0×0.
        /// </summary>
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// When true, the active viewport's label also shows the last frame's render time and FPS.
        /// </summary>
        private readonly bool _developMode;

        /// <summary>
        /// Gates RenderRulerComponents. No other code shown here reads it.
        /// </summary>
        private bool _showRuler = false;

        internal void SetShowRuler(bool showRuler)
        {
            _showRuler = showRuler;
        }

        /// <summary>
        /// Touches no DirectX object, so it can run before a window or device exists. Developing
        /// mode switches the present interval to 0 and turns on the timing label.
        /// </summary>
        public DxRenderer(bool developingMode = false)
        {
            _vSyncParam = developingMode ? 0 : 1;
            _developMode = developingMode;
            _glowSet = new HashSet<ShaderId>()
            {
                ShaderId.LumsGlow,
                ShaderId.Lines3ArrowsGlow,
                ShaderId.Rectangles3ArrowsGlow,
                ShaderId.Lines3LinesGlow,
                ShaderId.Rectangles3LinesGlow,
                ShaderId.LumsGlow2D
            };
            // Width is still 0 here, so this call always queues a 1×1 resize for the first Begin.
            SetSize(DefaultWidth, DefaultHeight);
        }

        /// <summary>
        /// The viewport currently being drawn, set by Render. The private pass methods read it
        /// instead of taking a parameter.
        /// </summary>
        private ViewPort _viewPort;

        /// <summary>
        /// Created by AddScale. UpdateScale dereferences it, so AddScale must run first.
        /// </summary>
        private Scale _scale;
        /// <summary>
        /// Reflects the result of the last SetWindow call.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Passes the component's items to the storage. Begin later calls
        /// ProcessVCLComponentsRenderQueue on that storage, so the items are drawn from the next
        /// frame. This method does not subscribe to the component's events.
        /// </summary>
        public void AddComponent(IEngineComponent component)
        {
            _graphicObjectStorage.AddVclComponentItems(component.GetItems());
        }

        public void UpdateComponent(IEngineComponent component)
        {
            _graphicObjectStorage.UpdateVclComponentItems(component.GetItems());
        }
        /// <summary>
        /// Unsubscribes from both events before removing the items, so later state changes no
        /// longer reach UpdateComponent.
        /// </summary>
        public void RemoveComponent(IEngineComponent component)
        {
            component.VisualStateChanged -= Component_Refresh;
            component.ViewportChanged -= Component_Refresh;
            _graphicObjectStorage.RemoveVclComponentItems(component.GetItems());
        }

        /// <summary>
        /// Canvas items are drawn by RenderCanvasObjects across the whole window, not per viewport.
        /// </summary>
        public void AddCanvasItems(IEnumerable<Entity> items)
        {
            _graphicObjectStorage.AddCanvasItems(items);
        }

        public void UpdateCanvasItems(IEnumerable<Entity> items)
        {
            _graphicObjectStorage.UpdateCanvasItems(items);
        }

        public void RemoveCanvasItems(IEnumerable<Entity> items)
        {
            _graphicObjectStorage.RemoveCanvasItems(items);
        }
        /// <summary>
        /// This rectangle is what ClearViewportScreen draws in its ClearScreenPass to paint the
        /// back buffer and the viewport area black.
        /// </summary>
        public void AddBlackRectangle()
        {
            var rectangle = BlackRectangle.Default();
            rectangle.Init();
            AddBlackRectangleItems(new List<Entity>() { rectangle });
        }
        /// <summary>
        /// The glow rectangle is reused by the blur passes and by the final pass that composites
        /// the back buffer into the final buffer.
        /// </summary>
        public void AddGlowRectangle()
        {
            var rectangle = GlowRectangle.Default();
            rectangle.Init();
            AddGlowItems(new List<Entity>() { rectangle });
        }

        /// <summary>
        /// The outlining rectangle is the full-screen object drawn by the selection outlining and
        /// compositing passes.
        /// </summary>
        public void AddOutliningRectangle()
        {
            var rectangle = OutliningRectangle.Default();
            AddOutliningItems(new List<Entity>() { rectangle });
        }

        /// <summary>
        /// The queue for shadow rectangle items is processed in UpdateObjects on each Begin.
        /// </summary>
        public void AddShadowRectangle()
        {
            var rectangle = ShadowRectangle.Default();
            rectangle.Init();
            AddShadowItems(new List<Entity>() { rectangle });
        }

        public void AddBlackRectangleItems(IEnumerable<Entity> items)
        {
            _graphicObjectStorage.AddBlackRectangleItems(items);
        }
        public void AddGlowItems(IEnumerable<Entity> items)
        {
            _graphicObjectStorage.AddGlowItems(items);
        }

        public void AddOutliningItems(IEnumerable<Entity> items)
        {
            _graphicObjectStorage.AddOutliningItems(items);
        }

        public void AddShadowItems(IEnumerable<Entity> items)
        {
            _graphicObjectStorage.AddShadowItems(items);
        }

        /// <summary>
        /// These light methods only forward data to the light unit. Begin calls its UpdateLights on
        /// every frame.
        /// </summary>
        public void UpdateLightSourceData(List<float[]> lightSourceData)
        {
            _lightsProcessingUnit.UpdateLightSourceData(lightSourceData);
        }

        public void UpdateIesData(List<float[]> iesData)
        {
            _lightsProcessingUnit.UpdateIesData(iesData);
        }

        public void UpdateVoxelData(float[] voxelGridPacket, float[] voxelListsPacket)
        {
            _lightsProcessingUnit.UpdateVoxelData(voxelGridPacket, voxelListsPacket);
        }

        public void UpdateLightSourceColors(Vector4[] colors)
        {
            _lightsProcessingUnit.UpdateLightSourceColors(colors);
        }

        public void UpdateFakeColors(Vector4[] colors)
        {
            _lightsProcessingUnit.UpdateFakeColors(colors);
        }

        /// <summary>
        /// Rebuilds the shadow unit from scratch with the current render frame, so SetRenderFrame
        /// or Render must have supplied a frame first. Until this runs once, the per-frame
        /// UpdateShadows does nothing because the unit is null. It is skipped during transformation
        /// and whenever lamps or shadows are off.
        /// </summary>
        public void UpdateShadows(List<int> numberOfLightSourceInstances)
        {
            if (_transformationMode) return;
            if (!IsLampsOn || !UseShadows) return;
            // The previous unit is disposed before it is replaced, so only one unit holds shadow
            // resources at a time.
            _shadowsProcessingUnit?.Dispose();
            _shadowsProcessingUnit = new DxShadowsProcessingUnit(_dx11, _renderFrame, _shaders, _graphicObjectStorage);
            _shadowsProcessingUnit?.UpdateShadows(numberOfLightSourceInstances);
        }

        /// <summary>
        /// Static, so the hardware can be probed before any renderer is created or initialised.
        /// </summary>
        public static bool CheckHardware()
        {
            return Dx11.CheckHardware();
        }

        /// <summary>
        /// Resets every feature toggle to on, except fake colours, which is off. It then creates
        /// the Dx11 wrapper, the shaders, the object storage and the light unit in that order. On
        /// failure it returns false with the message from the failing step, and objects created
        /// earlier are kept. On success resultString holds whatever the shader initialisation
        /// wrote, because both Init calls overwrite it.
        /// </summary>
        public bool Init(ViewportsManager viewportsManager, IVclManager vclManager, RenderingSettings_Project renderingSettings,
            bool shadowsEnabled, out string resultString)
        {
            resultString = "OK";
            IsEnvironmentLightOn = true;
            IsLampsOn = true;
            UseBackFaceCulling = true;
            UseVoxels = true;
            UseShadows = true;
            UseGlow = true;
            UseFakeColors = false;
            _viewportsManager = viewportsManager;
            _vclManager = vclManager;
            _dx11 = new Dx11();
            if (!_dx11.Init(renderingSettings, out resultString))
            {
                return false;
            }
            _shaders = new ShaderStorage();
            // The last argument is false here, whereas RecompileShaders passes true to the same
            // method.
            if (!_shaders.Init(_dx11.Device, out resultString, false))
            {
                return false;
            }
            _graphicObjectStorage = new DxGraphicObjectStorage(_dx11.Device, _shaders);
            _lightsProcessingUnit = new DxLightsProcessingUnit(_dx11.Device);
            // The setters below write into these parameters. Drawers receive them when they are
            // created or through SetShaderData, so a change is seen by the next drawing call.
            _shaderData = ShaderData.Default;
            // After this, every component the VCL manager adds is placed in storage and wired to
            // Component_Refresh automatically.
            _vclManager.VisualComponentAdded += VclManagerVisualComponentAdded;
            return true;
        }

        /// <summary>
        /// Binds the swap chain to the window at the applied Width and Height. Initialized mirrors
        /// the result, so a failed call clears it.
        /// </summary>
        public bool SetWindow(IntPtr hwnd, out string resultString)
        {
            Initialized = _dx11.SetWindow(hwnd, Width, Height, out resultString);
            return Initialized;
        }

        public Device GetDevice()
        {
            return _dx11.Device;
        }

        public ShaderStorage GetShaderStorage()
        {
            return _shaders;
        }

        /// <summary>
        /// The result string of the recompilation is discarded, so a failure is not reported from
        /// here.
        /// </summary>
        public void RecompileShaders()
        {
            _shaders.Init(_dx11.Device, out string _, true);
        }

        /// <summary>
        /// Transformation mode only suppresses shadow work. Both calls just flip the flag, with no
        /// counting, so one End ends any number of Begins.
        /// </summary>
        public void BeginTransformation()
        {
            _transformationMode = true;
        }

        public void EndTransformation()
        {
            _transformationMode = false;
        }

        /// <summary>
        /// The capture is taken in End after EndDraw, so it includes labels and rulers drawn with
        /// Direct2D. The Ready flag turns false until then.
        /// </summary>
        public void RequestFinalBufferScreenCapture()
        {
            _needFinalBufferScreenCapture = true;
            FinalBufferScreenCaptureReady = false;
        }

        /// <summary>
        /// While this request is pending, Render takes the screenshot path for every viewport. Only
        /// the active viewport draws anything, and the others are skipped entirely for that frame.
        /// </summary>
        public void RequestActiveViewportSceneScreenCapture()
        {
            _needActiveViewportSceneScreenCapture = true;
            ActiveViewportSceneScreenCaptureReady = false;
        }


        public Vector2 GetScreenSize()
        {
            return new Vector2(Width, Height);
        }

        /// <summary>
        /// Forces the next Begin to reapply the pending size and recreate the buffers and brushes,
        /// even if the size has not changed.
        /// </summary>
        public void Reset()
        {
            _needResize = true;
        }

        /// <summary>
        /// Compares with the applied size, not the pending one. Values of zero or below are
        /// ignored, so a minimised window keeps its last size.
        /// </summary>
        public void SetSize(int width, int height)
        {
            if (width <= 0 || height <= 0) return;
            if (Width == width && Height == height) return;
            _newWidth = width;
            _newHeight = height;
            _needResize = true;
        }

        /// <summary>
        /// Has no checks. The values take effect the next time a screenshot is rendered.
        /// </summary>
        public void SetScreenShotSize(int screenShotWidth, int screenShotHeight)
        {
            _newScreenShotWidth = screenShotWidth;
            _newScreenShotHeight = screenShotHeight;
        }

        public void SetRenderFrame(RenderFrame renderFrame)
        {
            _renderFrame = renderFrame;
        }

        /// <summary>
        /// UseShadows is the only toggle with a public setter; the others change through their Set
        /// methods. All of them are read at draw time, so a change applies from the next pass.
        /// </summary>
        public bool UseBackFaceCulling { get; private set; }
        public bool UseVoxels { get; private set; }
        public bool IsLampsOn { get; private set; }
        public bool UseShadows { get; set; }

        public bool IsEnvironmentLightOn { get; private set; }
        public bool UseGlow { get; private set; }
        public bool UseFakeColors { get; private set; }

        /// <summary>
        /// Both bitmaps belong to the renderer. Each is disposed when the next capture replaces it
        /// and in Dispose.
        /// </summary>
        public Bitmap FinalBufferScreenCaptureBitmap { get; private set; }
        public Bitmap ActiveViewportSceneScreenCaptureBitmap { get; private set; }

        /// <summary>
        /// These flags turn true once the matching capture attempt finishes and false again when a
        /// new capture is requested.
        /// </summary>
        public bool FinalBufferScreenCaptureReady { get; private set; }
        public bool ActiveViewportSceneScreenCaptureReady { get; private set; }

        public void SetUseBackFaceCulling(bool useBackfaceCulling)
        {
            UseBackFaceCulling = useBackfaceCulling;
        }

        public void SetUseVoxels(bool useVoxels)
        {
            UseVoxels = useVoxels;
        }

        public void SetEnvironmentLightOn(bool environmentLightOn)
        {
            IsEnvironmentLightOn = environmentLightOn;
        }
        public void SetLampsOn(bool lampsOn)
        {
            IsLampsOn = lampsOn;
        }
        public void SetUseGlow(bool useGlow)
        {
            UseGlow = useGlow;
        }

        /// <summary>
        /// Shader parameter slots used by this class: Parameters0 holds the voxel debug flag,
        /// ambient intensity and lums intensity. Parameters1 holds total and directional intensity.
        /// Parameters2 holds the viewport size and the voxel and lamp flags. Parameters3 holds the
        /// shadow flag, glow factor, the linear lamp zone flag and its factor. Parameters4 holds
        /// the reciprocal gamma and the window size.
        /// </summary>
        public void SetGlowFactor(float glowFactor)
        {
            _shaderData.Parameters3.Y = glowFactor;
        }

        public void SetUseFakeColors(bool useFakeColors)
        {
            UseFakeColors = useFakeColors;
        }

        /// <summary>
        /// The scale starts hidden. It is shown only while fake colours are on, through
        /// UpdateScale.
        /// </summary>
        public void AddScale()
        {
            _scale = new Scale();
            _scale.HideAllInstances();
            AddCanvasItems(new List<Entity>() { _scale });
        }

        /// <summary>
        /// Hides every instance and then shows them all again when fake colours are on, so one call
        /// settles visibility either way. The canvas storage then receives the updated scale.
        /// </summary>
        public void UpdateScale()
        {
            _scale.HideAllInstances();
            if (UseFakeColors)
            {
                _scale.ShowAllInstances();
            }
            UpdateCanvasItems(new List<Entity>() { _scale });
        }

        public void SetMonitorGamma(float rcpMonitorGamma)
        {
            _shaderData.Parameters4.X = rcpMonitorGamma;
        }

        /// <summary>
        /// Booleans are stored as 1.0 or 0.0 because the shader parameters are float vectors.
        /// </summary>
        public void SetUseZonesForLinearLamps(bool useZonesForLinearLamps)
        {
            _shaderData.Parameters3.Z = useZonesForLinearLamps ? 1.0f : 0.0f;
        }

        public void SetLinearLampsZoneAngularFactor(float linearLampsZoneAngularFactor)
        {
            _shaderData.Parameters3.W = linearLampsZoneAngularFactor;
        }

        public void SetTotalIntensity(float totalIntensity)
        {
            _shaderData.Parameters1.X = totalIntensity;
        }

        public void SetLumsIntensity(float lumsIntensity)
        {
            _shaderData.Parameters0.Z = lumsIntensity;
        }

        public void SetGlobalAmbientIntensity(float globalAmbientIntensity)
        {
            _shaderData.Parameters0.Y = globalAmbientIntensity;
        }

        public void SetGlobalAmbientColor(Vector4 globalAmbientColor)
        {
            _shaderData.GlobalAmbientColor = globalAmbientColor;
        }

        public void SetDirectionalLightIntensity(float directionalLightIntensity)
        {
            _shaderData.Parameters1.Z = directionalLightIntensity;
        }

        public void SetDirectionalLightColor(Vector4 directionalLightColor)
        {
            _shaderData.DirectionalLightColor = directionalLightColor;
        }

        /// <summary>
        /// The w component is fixed at 1.0, and xyz keep the given direction unchanged.
        /// </summary>
        public void SetLightDirection(Vector3 lightDirection)
        {
            _shaderData.LightDirection = new Vector4(lightDirection, 1.0f);
        }

        /// <summary>
        /// Stored as a float flag. GetDebugShowVoxels reads it back as "greater than zero".
        /// </summary>
        public void SetDebugShowVoxels(bool debugShowVoxels)
        {
            _shaderData.Parameters0.X = debugShowVoxels ? 1.0f : 0.0f;
        }

        public bool GetDebugShowVoxels()
        {
            return _shaderData.Parameters0.X > 0.0f;
        }

        /// <summary>
        /// Dereferences _vclManager, so Init must have run before Dispose. The Dx11 wrapper is
        /// released last because the text format, brushes and shaders were created from its
        /// factories and device.
        /// </summary>
        public void Dispose()
        {
            _vclManager.VisualComponentAdded -= VclManagerVisualComponentAdded;
            _viewportLabelsTextFormat?.Dispose();
            _viewportLabelsColorBrush?.Dispose();
            _shadowsProcessingUnit?.Dispose();
            FinalBufferScreenCaptureBitmap?.Dispose();
            ActiveViewportSceneScreenCaptureBitmap?.Dispose();
            _shaders?.Dispose();
            _dx11?.Dispose();
        }

        /// <summary>
        /// The order matters. Resize first, so updates and clears work on correctly sized buffers.
        /// Then object, light and shadow updates, then clearing the final depth buffer. BeginDraw
        /// must come before Render, because the labels and rulers drawn there use Direct2D.
        /// </summary>
        public void Begin()
        {
            // Resize also calls ViewportsManager.Resize, so viewport rectangles are up to date
            // before any Render call.
            Resize();
            Update();
            ClearScreen();
            // With no Direct2D target, text drawing is skipped and the 3D passes still run.
            _dx11.D2DRenderTarget?.BeginDraw();
            _frameStartTime = DateTime.Now.Ticks;
        }

        public float RenderTime { get; private set; }

        /// <summary>
        /// Must follow all Render and overlay calls for the frame. EndDraw comes before the capture
        /// so the text is included, and the capture comes before Present.
        /// </summary>
        public void End()
        {
            _dx11.D2DRenderTarget?.EndDraw();

            CaptureFinalBufferScreen();
            SwapBuffers();
            // Ticks are 100 ns units. For example, 166,667 elapsed ticks divided by 10,000 ticks
            // per millisecond gives RenderTime ≈ 16.7 ms. The value covers the passes after
            // Begin's setup through Present.
            RenderTime = (DateTime.Now.Ticks - _frameStartTime) / (float)TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// The frame passed here replaces the one from SetRenderFrame, and the shadow unit keeps
        /// using whichever frame it was last given.
        /// </summary>
        public void Render(ViewPort viewPort, RenderFrame renderFrame)
        {
            _viewPort = viewPort;
            _renderFrame = renderFrame;
            // When no capture is pending, this viewport gets the normal passes. Its intermediate
            // targets are cleared first, because every viewport reuses them within one frame.
            if (!_needActiveViewportSceneScreenCapture)
            {
                ClearViewportScreen(_viewPort);
                UpdateCommonShaderData(RenderViewParameters.FromViewport(_viewPort));
                RenderScene();
                RenderFrames();
                RenderGizmos();
                RenderViewportLabel();
            }
            else
            {
                RenderScreenShot();
            }
        }

        /// <summary>
        /// Only the active viewport renders a screenshot. The viewport is moved to origin (0,0) and
        /// given the screenshot size while it draws, so the camera matrices and rasterizer cover
        /// the whole screenshot target. For example, a 400×300 viewport at (400,0) renders at (0,0)
        /// at 1920×1080 and is then restored.
        /// </summary>
        private void RenderScreenShot()
        {
            // Non-active viewports return here, so they draw nothing in a capture frame.
            if (_viewPort.GetId() != _viewportsManager.GetActiveViewportId()) return;
            ResizeScreenShot();
            _dx11.ClearScreenShotFinalDepthStencilView(1.0f, 0);
            _dx11.ClearScreenShotBackDepthStencilView(1.0f, 0);
            _dx11.ClearScreenShotLowResDepthStencilView(1.0f, 0);
            _dx11.ClearScreenShotHorizBlurDepthStencilView(1.0f, 0);
            _dx11.ClearScreenShotVertBlurDepthStencilView(1.0f, 0);
            _dx11.ClearScreenShotFinalRenderView(Color4.Black);
            _dx11.ClearScreenShotBackRenderView(Color4.Black);
            _dx11.ClearScreenShotLowResRenderView(Color4.Black);
            _dx11.ClearScreenShotHorizBlurRenderView(Color4.Black);
            _dx11.ClearScreenShotVertBlurRenderView(Color4.Black);
            var origin = _viewPort.GetOrigin();
            var size = _viewPort.GetSize();
            // These must be set before the scene is drawn, because RenderSky recomputes the shader
            // matrices from the viewport's current size.
            _viewPort.SetOrigin(Vector2.Zero);
            _viewPort.SetSize(new Vector2(_screenShotWidth, _screenShotHeight));
            RenderActiveViewportScene();
            RenderActiveViewportSceneCanvasObjects();
            CaptureActiveViewportSceneScreen();
            _viewPort.SetOrigin(origin);
            _viewPort.SetSize(size);
        }

        /// <summary>
        /// Returns at once unless a resize is pending. Otherwise it clears the flag, applies the
        /// pending size and rebuilds the buffers, brushes and viewport layout.
        /// </summary>
        private void Resize()
        {
            if (!_needResize) return;
            _needResize = false;
            Width = _newWidth;
            Height = _newHeight;
            ResizeBuffers(Width, Height);
            _viewportsManager.Resize(new Vector2(Width, Height));
        }

        /// <summary>
        /// Copies the requested size and resizes the screenshot targets on every screenshot, even
        /// when the size is unchanged.
        /// </summary>
        private void ResizeScreenShot()
        {
            _screenShotWidth = _newScreenShotWidth;
            _screenShotHeight = _newScreenShotHeight;
            _dx11.ResizeScreenShotBuffers(_screenShotWidth, _screenShotHeight);
        }

        /// <summary>
        /// Any exception is logged with its message only, and the frame continues. Steps after the
        /// failing one are skipped for that frame; for example, if UpdateObjects throws, lights and
        /// shadows are not updated.
        /// </summary>
        private void Update()
        {
            try
            {
                UpdateObjects();
                UpdateLights();
                UpdateShadows();
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the stack trace is dropped.
                LogManager.GetCurrentClassLogger().Error(e.Message);
            }
        }

        /// <summary>
        /// Each storage queue is processed once per frame in this order, before any pass reads the
        /// graphic objects.
        /// </summary>
        private void UpdateObjects()
        {
            _graphicObjectStorage.ProcessVCLComponentsRenderQueue();
            _graphicObjectStorage.ProcessCanvasRenderQueue();
            _graphicObjectStorage.ProcessGlowRenderQueue();
            _graphicObjectStorage.ProcessOutliningRenderQueue();
            _graphicObjectStorage.ProcessBlackRectangleRenderQueue();
            _graphicObjectStorage.ProcessShadowRectangleRenderQueue();
        }

        private void UpdateLights()
        {
            _lightsProcessingUnit.UpdateLights();
        }

        /// <summary>
        /// Refreshes the shadow maps with the current render frame. The maps are built by the
        /// public UpdateShadows, which creates the unit.
        /// </summary>
        private void UpdateShadows()
        {
            if (_transformationMode) return;
            // Null until the public UpdateShadows has run with lamps and shadows on.
            if (_shadowsProcessingUnit == null) return;
            if (!IsLampsOn || !UseShadows) return;
            _shadowsProcessingUnit.SetRenderFrame(_renderFrame);
            _shadowsProcessingUnit.UpdateShadowMaps();
        }

        /// <summary>
        /// Only the final depth buffer is cleared once per frame. The final colour is painted per
        /// viewport by ClearViewportScreen, which leaves areas drawn by earlier viewports in place.
        /// </summary>
        private void ClearScreen()
        {
            _dx11.ClearFinalDepthStencilView(1.0f, 0);
        }
        /// <summary>
        /// Depth buffers are cleared to 1.0, the far plane, with stencil 0. Glow targets are
        /// cleared to opaque black. Outlining and selection targets and their copies are cleared to
        /// Color.Zero, all channels zero, so nothing is selected until the selection passes write
        /// there.
        /// </summary>
        private void ClearViewportScreen(ViewPort viewPort)
        {
            _dx11.ClearBackDepthStencilView(1.0f, 0);
            _dx11.ClearLowResDepthStencilView(1.0f, 0);
            _dx11.ClearHorizBlurDepthStencilView(1.0f, 0);
            _dx11.ClearVertBlurDepthStencilView(1.0f, 0);
            _dx11.ClearOutliningDepthStencilView(1.0f, 0);
            _dx11.ClearSelectionDepthStencilView(1.0f, 0);
            _dx11.ClearOutliningDepthStencilViewCopy(1.0f, 0);
            _dx11.ClearSelectionDepthStencilViewCopy(1.0f, 0);
            _dx11.ClearLowResRenderView(Color4.Black);
            _dx11.ClearHorizBlurRenderView(Color4.Black);
            _dx11.ClearVertBlurRenderView(Color4.Black);
            // Color.Zero is fully transparent black, unlike the opaque Color4.Black used for the
            // glow targets.
            _dx11.ClearOutliningRenderView((Color4)Color.Zero);
            _dx11.ClearSelectionRenderView((Color4)Color.Zero);
            _dx11.ClearOutliningRenderViewCopy((Color4)Color.Zero);
            _dx11.ClearSelectionRenderViewCopy((Color4)Color.Zero);
            //Если render target view у текстурь является TextureBorderColor есть черная рамка вокруг производится рисование в окно,
            //то НАДО! нарисовать прямоугольник!!! который заранее заполняет рамку
            //и это должно производиться до начала рисования сцены
            var clearScreenRectangle = _graphicObjectStorage.GetBlackRectangleGraphicObject().ToArray();
            // The first clear pass covers the whole back buffer at Width×Height, because scene
            // passes render at full window size.
            _dx11.SetBackBuffersRenderPassNoDepthBuffer();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            RenderGraphicObjects(clearScreenRectangle, null, RenderPassId.ClearScreenPass);
            _dx11.SetFinalBufferRenderPassNoDepthBuffer();
            // The second pass is limited to this viewport's rectangle, so pixels already drawn by
            // other viewports in the shared final buffer stay intact.
            SetRasterizerViewport(viewPort);
            RenderGraphicObjects(clearScreenRectangle, null, RenderPassId.ClearScreenPass);
        }

        /// <summary>
        /// Resizes only the Dx11 buffers at the applied size. Unlike the private Resize, it neither
        /// rebuilds the Direct2D brushes nor resizes the viewports.
        /// </summary>
        public void ResizeBuffer()
        {
            _dx11.ResizeBuffers(Width, Height);
        }

        /// <summary>
        /// Both events of each added component are routed to Component_Refresh, which pushes the
        /// component's items to storage again.
        /// </summary>
        private void VclManagerVisualComponentAdded(object sender, VisualComponentAddedEventArgs eventArgs)
        {
            foreach (var engineComponent in eventArgs.AddedComponents)
            {
                AddComponent(engineComponent);
                //Если из сцены был вызван UpdateComponent то на сцене будет только прорисовываться новое состояние
                //без него она будет использоваться как была
                engineComponent.VisualStateChanged += Component_Refresh;
                engineComponent.ViewportChanged += Component_Refresh;
            }
        }

        /// <summary>
        /// Senders that are not engine components are ignored.
        /// </summary>
        private void Component_Refresh(object sender, EventArgs e)
        {
            var engComponent = sender as IEngineComponent;
            if (engComponent != null)
            {
                UpdateComponent(engComponent);
            }
        }

        /// <summary>
        /// Recomputes the camera data for the current viewport, then has the VCL manager set up the
        /// viewport with the given flags. The queue is processed again so the items reflect that
        /// setup. Only Skybox objects are drawn.
        /// </summary>
        private void RenderSky()
        {
            UpdateCommonShaderData(RenderViewParameters.FromViewport(_viewPort));
            // The six flags are passed unchanged to the VCL manager. Each overlay pass here uses
            // its own combination before filtering items by name or shader.
            _vclManager.SetViewport(_viewPort, true, true, false, false, false, false);
            _graphicObjectStorage.ProcessVCLComponentsRenderQueue();
            var vclGraphicObjects = _graphicObjectStorage.GetVCLComponentsGraphicObjects().Where(graphicObject => graphicObject.ShaderId == ShaderId.Skybox);
            RenderGraphicObjects(vclGraphicObjects, _viewPort, RenderPassId.SkyRenderingPass);
        }

        /// <summary>
        /// Uses the same setup as RenderSky, with a different flag combination, and draws only
        /// objects named "GRID".
        /// </summary>
        private void RenderGrids()
        {
            UpdateCommonShaderData(RenderViewParameters.FromViewport(_viewPort));
            _vclManager.SetViewport(_viewPort, true, false, false, false, false, true);
            _graphicObjectStorage.ProcessVCLComponentsRenderQueue();
            var vclGraphicObjects = _graphicObjectStorage.GetVCLComponentsGraphicObjects().Where(graphicObject => graphicObject.Name == "GRID");
            RenderGraphicObjects(vclGraphicObjects, _viewPort, RenderPassId.GridsRenderingPass);
        }

        /// <summary>
        /// The glow passes run only when both glow and lamps are on.
        /// </summary>
        private bool UseMultiPassRendering() => UseGlow && IsLampsOn;

        /// <summary>
        /// Draws sky, grids and every scene task straight into the final buffers inside the
        /// viewport rectangle, without the glow or compositing passes.
        /// </summary>
        private void DebugRenderSceneSinglePass()
        {
            _dx11.SetFinalBuffersRenderPass();
            SetRasterizerViewport(_viewPort);
            RenderSky();
            RenderGrids();
            RenderSceneObjects(_viewPort, _renderFrame.RenderTasks, RenderPassId.SceneObjectsToBackBufferRenderingPass);
        }

        /// <summary>
        /// Skipped in wireframe mode and whenever multi-pass rendering is off. In that case the
        /// glow targets stay as cleared to black by ClearViewportScreen.
        /// </summary>
        private void RenderGlowObjects()
        {
            if (_viewPort.GetFillMode() == FillMode.Wireframe || !UseMultiPassRendering()) return;
            // Materialised because the same sequence is drawn by both blur passes.
            var glowObjectsGraphicObjects = _graphicObjectStorage.GetGlowGraphicObject().ToArray();
            // Non-glow tasks only write low-resolution depth here, so the next pass can hide
            // glowing parts that are behind solid objects.
            _dx11.SetLowResDepthBufferRenderPass();
            var renderStage = RenderPassId.SceneObjectsToDepthBufferRenderingPass;
            var renderTasks = GetRenderTasksExcludingGlowSet();
            RenderSceneObjects(_viewPort, renderTasks, renderStage);
            // Only glow-set tasks are drawn into the low-resolution glow texture.
            _dx11.SetLowResBuffersRenderPass();
            renderStage = RenderPassId.GlowObjectsToTextureRenderingPass;
            renderTasks = GetRenderTasksGlowSetOnly();
            RenderSceneObjects(_viewPort, renderTasks, renderStage);
            // The glow rectangle is drawn twice, first for the horizontal and then for the
            // vertical blur, each into its own target.
            _dx11.SetHorizBlurBuffersRenderPass();
            renderStage = RenderPassId.HorizBlurOfGlowTextureRenderingPass;
            RenderGraphicObjects(glowObjectsGraphicObjects, null, renderStage);
            _dx11.SetVertBlurBuffersRenderPass();
            renderStage = RenderPassId.VertBlurOfGlowTextureRenderingPass;
            RenderGraphicObjects(glowObjectsGraphicObjects, null, renderStage);
        }

        /// <summary>
        /// Every task is drawn into the back buffer at full window size. The glow rectangle then
        /// composites the result into this viewport's rectangle of the final buffer. This composite
        /// runs even when glow is off, because it is the only way the back buffer reaches the final
        /// buffer.
        /// </summary>
        private void RenderSceneObjects()
        {
            _dx11.SetBackBuffersRenderPass();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            var renderTasks = _renderFrame.RenderTasks;
            RenderSceneObjects(_viewPort, renderTasks, RenderPassId.SceneObjectsToBackBufferRenderingPass);
            _dx11.SetFinalBufferRenderPassNoDepthBuffer();
            var glowObjectsGraphicObjects = _graphicObjectStorage.GetGlowGraphicObject();
            SetRasterizerViewport(_viewPort);
            // FinalRenderingPass works on the glow rectangle as a full-screen object, not on scene
            // geometry.
            RenderGraphicObjects(glowObjectsGraphicObjects, null, RenderPassId.FinalRenderingPass);
        }

        /// <summary>
        /// Runs eight passes over the Selection task. It draws selected objects into the outlining
        /// target and its copy, then runs the full-screen outlining pass. It repeats this with the
        /// selection-index target and its copy. It then redraws the selected objects into the
        /// cleared outlining depth and finally composites the outline into this viewport's
        /// rectangle of the final buffer.
        /// </summary>
        private void RenderSelectedObjectsSolid()
        {
            var renderTasks = GetRenderTasksForSelectedObjects();
            var outliningVariants = _graphicObjectStorage.GetOutliningGraphicObject().ToArray();
            _dx11.SetOutliningBuffersRenderPass();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            RenderSceneObjects(_viewPort, renderTasks, RenderPassId.SelectedObjectsForOutliningRenderingPass1);
            _dx11.SetOutliningBuffersCopyRenderPass();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            RenderSceneObjects(_viewPort, renderTasks, RenderPassId.SelectedObjectsForOutliningRenderingPass2);
            _dx11.SetOutliningBufferRenderPassNoDepthBuffer();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            RenderGraphicObjects(outliningVariants, null, RenderPassId.SelectedObjectsOutliningRenderingPass1);
            _dx11.SetSelectionBuffersRenderPass();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            RenderSceneObjects(_viewPort, renderTasks, RenderPassId.SelectedObjectsForIndicesRenderingPass1);
            _dx11.SetSelectionBuffersCopyRenderPass();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            RenderSceneObjects(_viewPort, renderTasks, RenderPassId.SelectedObjectsForIndicesRenderingPass2);
            _dx11.SetSelectionBufferRenderPassNoDepthBuffer();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            RenderGraphicObjects(outliningVariants, null, RenderPassId.SelectedObjectsIndicesRenderingPass1);
            // Clears the depth left by the first outlining pass so that it does not reject the
            // second outlining draw of the same objects.
            _dx11.ClearOutliningDepthStencilView(1.0f, 0);
            _dx11.SetOutliningBuffersRenderPass();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            RenderSceneObjects(_viewPort, renderTasks, RenderPassId.SelectedObjectsOutliningRenderingPass2);
            _dx11.SetFinalBufferRenderPassNoDepthBuffer();
            SetRasterizerViewport(_viewPort);
            RenderGraphicObjects(outliningVariants, null, RenderPassId.CompositingOfOutliningTextureRenderingPass);
        }

        /// <summary>
        /// Selected objects are drawn as wireframe straight into the final buffer with no depth
        /// buffer, so their wires show over everything in the viewport.
        /// </summary>
        private void RenderSelectedObjectsWireframe()
        {
            _dx11.SetFinalBufferRenderPassNoDepthBuffer();
            SetRasterizerViewport(_viewPort);
            var renderStage = RenderPassId.SceneObjectsToBackBufferRenderingPass;
            var renderTasks = GetRenderTasksForSelectedObjects();
            PerformRenderTasks(renderTasks, renderStage, FillMode.Wireframe, _viewPort.Is2DMode());
        }

        /// <summary>
        /// The back depth is cleared first, so the solid pass fills it with the selected objects
        /// alone. The wireframe pass is then depth-tested only against them. The back buffer is
        /// composited into the final buffer again through the glow rectangle.
        /// </summary>
        private void RenderSelectedObjectsSolidAndWireframe()
        {
            var renderStage = RenderPassId.SceneObjectsToBackBufferRenderingPass;
            var renderTasks = GetRenderTasksForSelectedObjects();
            _dx11.ClearBackDepthStencilView(1.0f, 0);
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            // This pass writes depth only; the colour comes from the wireframe pass that follows.
            _dx11.SetBackDepthBufferRenderPass();
            PerformRenderTasks(renderTasks, renderStage, FillMode.Solid, _viewPort.Is2DMode());
            _dx11.SetBackBuffersRenderPass();
            PerformRenderTasks(renderTasks, renderStage, FillMode.Wireframe, _viewPort.Is2DMode());
            _dx11.SetFinalBufferRenderPassNoDepthBuffer();
            var glowObjectsGraphicObjects = _graphicObjectStorage.GetGlowGraphicObject();
            SetRasterizerViewport(_viewPort);
            RenderGraphicObjects(glowObjectsGraphicObjects, null, RenderPassId.FinalRenderingPass);
        }

        /// <summary>
        /// Fill modes other than the three listed fall back to the solid outline path.
        /// </summary>
        private void RenderSelectedObjects()
        {
            switch (_viewPort.GetFillMode())
            {
                case FillMode.Solid:
                    RenderSelectedObjectsSolid();
                    break;
                case FillMode.Wireframe:
                    RenderSelectedObjectsWireframe();
                    break;
                case FillMode.SolidAndWireframe:
                    RenderSelectedObjectsSolidAndWireframe();
                    break;
                default:
                    RenderSelectedObjectsSolid();
                    break;
            }
        }

        /// <summary>
        /// Returns before drawing anything when no frame has been supplied. The black clear from
        /// ClearViewportScreen is then all that shows in the viewport.
        /// </summary>
        private void RenderScene()
        {
            if (_renderFrame == null)
            {
                return;
            }
            _dx11.SetBackBuffersRenderPass();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            RenderSky();
            // In fake-colour mode, grids and glow are left out of the scene.
            if (!UseFakeColors)
            {
                RenderGrids();
                RenderGlowObjects();
            }
            RenderSceneObjects();
            // RenderSelectedObjects indexes the Selection task directly, so a frame that reports a
            // selection must contain one; otherwise the dictionary throws.
            if (!_renderFrame.HasSelection)
            {
                return;
            }
            RenderSelectedObjects();
        }

        /// <summary>
        /// Mirrors the sky, glow and scene passes of RenderScene using the screenshot targets and
        /// size. It leaves out grids, selection, frames, gizmos and labels. The rasterizer viewport
        /// covers the whole screenshot before every pass.
        /// </summary>
        private void RenderActiveViewportScene()
        {
            if (_renderFrame == null)
            {
                return;
            }
            var glowObjectsGraphicObjects = _graphicObjectStorage.GetGlowGraphicObject().ToArray();
            _dx11.SetScreenShotBackBuffersRenderPass();
            // The screenshot viewport always starts at (0,0) and covers the full screenshot size,
            // because RenderScreenShot has already moved the viewport there.
            _dx11.Context.Rasterizer.SetViewport(0, 0, _screenShotWidth, _screenShotHeight, 0, 1);
            RenderSky();
            if (_viewPort.GetFillMode() != FillMode.Wireframe && UseMultiPassRendering())
            {
                _dx11.SetScreenShotLowResDepthBufferRenderPass();
                var renderStage = RenderPassId.ScreenShotSceneObjectsToDepthBufferRenderingPass;
                var renderTasks = GetRenderTasksExcludingGlowSet();
                _dx11.Context.Rasterizer.SetViewport(0, 0, _screenShotWidth, _screenShotHeight, 0, 1);
                RenderSceneObjects(_viewPort, renderTasks, renderStage);
                _dx11.SetScreenShotLowResBuffersRenderPass();
                renderStage = RenderPassId.ScreenShotGlowObjectsToTextureRenderingPass;
                renderTasks = GetRenderTasksGlowSetOnly();
                _dx11.Context.Rasterizer.SetViewport(0, 0, _screenShotWidth, _screenShotHeight, 0, 1);
                RenderSceneObjects(_viewPort, renderTasks, renderStage);
                _dx11.SetScreenShotHorizBlurBuffersRenderPass();
                renderStage = RenderPassId.ScreenShotHorizBlurOfGlowTextureRenderingPass;
                _dx11.Context.Rasterizer.SetViewport(0, 0, _screenShotWidth, _screenShotHeight, 0, 1);
                RenderGraphicObjects(glowObjectsGraphicObjects, null, renderStage);
                _dx11.SetScreenShotVertBlurBuffersRenderPass();
                renderStage = RenderPassId.ScreenShotVertBlurOfGlowTextureRenderingPass;
                _dx11.Context.Rasterizer.SetViewport(0, 0, _screenShotWidth, _screenShotHeight, 0, 1);
                RenderGraphicObjects(glowObjectsGraphicObjects, null, renderStage);
            }
            // All tasks are drawn into the screenshot back buffer whether or not the glow passes
            // ran.
            _dx11.SetScreenShotBackBuffersRenderPass();
            _dx11.Context.Rasterizer.SetViewport(0, 0, _screenShotWidth, _screenShotHeight, 0, 1);
            RenderSceneObjects(_viewPort, _renderFrame.RenderTasks, RenderPassId.ScreenShotSceneObjectsToBackBufferRenderingPass);
            _dx11.SetScreenShotFinalBufferRenderPassNoDepthBuffer();
            // The glow rectangle list is read from storage again for the final composite into the
            // screenshot final buffer.
            glowObjectsGraphicObjects = _graphicObjectStorage.GetGlowGraphicObject().ToArray();
            _dx11.Context.Rasterizer.SetViewport(0, 0, _screenShotWidth, _screenShotHeight, 0, 1);
            RenderGraphicObjects(glowObjectsGraphicObjects, null, RenderPassId.ScreenShotFinalRenderingPass);
        }

        /// <summary>
        /// The viewport's fill mode chooses the passes: Solid and Wireframe each draw once, and
        /// SolidAndWireframe draws solid and then wireframe. Any other mode draws nothing here.
        /// </summary>
        private void RenderSceneObjects(ViewPort renderedViewport, Dictionary<ShaderId, RenderTask> renderTasks, RenderPassId renderStage)
        {
            switch (renderedViewport.GetFillMode())
            {
                case FillMode.Solid:
                    PerformRenderTasks(renderTasks, renderStage, FillMode.Solid, renderedViewport.Is2DMode());
                    break;
                case FillMode.Wireframe:
                    PerformRenderTasks(renderTasks, renderStage, FillMode.Wireframe, renderedViewport.Is2DMode());
                    break;
                case FillMode.SolidAndWireframe:
                    PerformRenderTasks(renderTasks, renderStage, FillMode.Solid, renderedViewport.Is2DMode());
                    PerformRenderTasks(renderTasks, renderStage, FillMode.Wireframe, renderedViewport.Is2DMode());
                    break;
            }
        }

        /// <summary>
        /// Draws only the VCL objects named "AXES3D" or "AXES2D" into this viewport's rectangle of
        /// the final buffer, without depth.
        /// </summary>
        private void RenderAxes()
        {
            if (_viewPort == null) return;
            _dx11.SetFinalBufferRenderPassNoDepthBuffer();
            UpdateCommonShaderData(RenderViewParameters.FromViewport(_viewPort));
            _vclManager.SetViewport(_viewPort, true, false, false, true, false, false);
            _graphicObjectStorage.ProcessVCLComponentsRenderQueue();
            var vclGraphicObjects = _graphicObjectStorage.GetVCLComponentsGraphicObjects().Where(graphicObject => graphicObject.Name == "AXES3D" || graphicObject.Name == "AXES2D");
            SetRasterizerViewport(_viewPort);
            RenderGraphicObjects(vclGraphicObjects, _viewPort, RenderPassId.VclComponentsRenderingPass);
        }

        /// <summary>
        /// The current viewport receives frames and gizmos and supplies the index given to every
        /// graphic object draw. The active viewport is the one used for screenshots and the timing
        /// label.
        /// </summary>
        private bool IsCurrent(ViewPort viewPort)
        {
            return viewPort.GetId() == _viewportsManager.GetCurrentViewportId();
        }

        private bool IsActive(ViewPort viewPort)
        {
            return viewPort.GetId() == _viewportsManager.GetActiveViewportId();
        }

        /// <summary>
        /// Only the current viewport gets its frame, drawn from the objects named
        /// "BASE_VISUAL_FRAME".
        /// </summary>
        private void RenderFrames()
        {
            if (_viewPort == null) return;
            if (!IsCurrent(_viewPort)) return;
            _dx11.SetFinalBufferRenderPassNoDepthBuffer();
            _vclManager.SetViewport(_viewPort, true, false, false, false, true, false);
            _graphicObjectStorage.ProcessVCLComponentsRenderQueue();
            var vclGraphicObjects = _graphicObjectStorage.GetVCLComponentsGraphicObjects().Where(graphicObject => graphicObject.Name == "BASE_VISUAL_FRAME");
            SetRasterizerViewport(_viewPort);
            RenderGraphicObjects(vclGraphicObjects, _viewPort, RenderPassId.VclComponentsRenderingPass);
        }

        /// <summary>
        /// Only the current viewport gets gizmos: every VCL object except the sky, axes, frame and
        /// grid, drawn over the scene without depth.
        /// </summary>
        private void RenderGizmos()
        {
            if (_viewPort == null) return;
            if (!IsCurrent(_viewPort)) return;
            _dx11.SetFinalBufferRenderPassNoDepthBuffer();
            UpdateCommonShaderData(RenderViewParameters.FromViewport(_viewPort));
            _vclManager.SetViewport(_viewPort, true, false, true, false, false, false);
            _graphicObjectStorage.ProcessVCLComponentsRenderQueue();
            // This filter is the exact complement of the sky, axes, frame and grid filters, so
            // each VCL object is drawn by at most one of these passes.
            var vclGraphicObjects = _graphicObjectStorage.GetVCLComponentsGraphicObjects().Where(graphicObject => graphicObject.ShaderId != ShaderId.Skybox &&
                                                                                                                   graphicObject.Name != "AXES3D" &&
                                                                                                                   graphicObject.Name != "AXES2D" &&
                                                                                                                   graphicObject.Name != "BASE_VISUAL_FRAME" &&
                                                                                                                   graphicObject.Name != "GRID");

            SetRasterizerViewport(_viewPort);
            RenderGraphicObjects(vclGraphicObjects, _viewPort, RenderPassId.VclComponentsRenderingPass);
        }

        /// <summary>
        /// Draws canvas items over the whole window into the final buffer without depth. It must
        /// run between Begin and End, after the viewports whose output it should cover.
        /// </summary>
        public void RenderCanvasObjects()
        {
            _dx11.SetFinalBufferRenderPassNoDepthBuffer();
            var canvasGraphicObjects = _graphicObjectStorage.GetCanvasGraphicObjects();
            _dx11.Context.Rasterizer.SetViewport(0, 0, Width, Height, 0, 1);
            RenderGraphicObjects(canvasGraphicObjects, null, RenderPassId.CanvasRenderingPass);
        }

        /// <summary>
        /// Draws each visible ruler with Direct2D, so it must be called between Begin and End. Each
        /// ruler is given the viewport first, so that its start, end and bounds are read in that
        /// viewport's terms.
        /// </summary>
        public void RenderRulerComponents(ViewPort viewPort)
        {
            if (!_showRuler) return;
            var rulerComponents = _vclManager.GetVisualComponents().Where(x => x.Visible).OfType<RulerVisualComponent>().ToList();

            foreach (RulerVisualComponent ruler in rulerComponents)
            {
                var label = ruler.GetLabel();
                // Labels with empty text are skipped along with their lines.
                if (label.Text?.Length == 0)
                    continue;
                ruler.SetViewport(viewPort);
                Vector2 worldStart = ruler.GetRulerStart();
                Vector2 worldEnd = ruler.GetRulerEnd();
                Vector2 viewportTopLeft = ruler.GetViewportTopLeft();
                Vector2 viewportBottomRight = ruler.GetViewportBottomRight();

                // If either end lies outside the viewport bounds, the whole ruler is skipped;
                // nothing is clipped.
                if (worldStart.X < viewportTopLeft.X || worldStart.X > viewportBottomRight.X ||
                    worldStart.Y < viewportTopLeft.Y || worldStart.Y > viewportBottomRight.Y ||
                    worldEnd.X < viewportTopLeft.X || worldEnd.X > viewportBottomRight.X ||
                    worldEnd.Y < viewportTopLeft.Y || worldEnd.Y > viewportBottomRight.Y)
                    continue;

                var start = new SharpDX.Vector2(worldStart.X, worldStart.Y);
                var end = new SharpDX.Vector2(worldEnd.X, worldEnd.Y);
                var dir = SharpDX.Vector2.Normalize(end - start);
                // (dir.Y, -dir.X) turns the direction by 90°. For example, a ruler from (0,0) to
                // (100,0) has dir (1,0) and perpendicular (0,-1). Each end then gets a 10-pixel
                // tick from y = -5 to y = +5.
                var perpendicular = SharpDX.Vector2.Normalize(new SharpDX.Vector2(dir.Y, -dir.X));
                float endLineHalfLength = 5.0f;
                var startLeftEnd = start + endLineHalfLength * perpendicular;
                var startRightEnd = start - endLineHalfLength * perpendicular;
                var endLeftEnd = end + endLineHalfLength * perpendicular;
                var endRightEnd = end - endLineHalfLength * perpendicular;

                _dx11.D2DRenderTarget?.DrawLine(start, end, _rulerLineBrush, 1.25f);
                _dx11.D2DRenderTarget?.DrawLine(start, startLeftEnd, _rulerLineBrush, 1.25f);
                _dx11.D2DRenderTarget?.DrawLine(start, startRightEnd, _rulerLineBrush, 1.25f);
                _dx11.D2DRenderTarget?.DrawLine(end, endLeftEnd, _rulerLineBrush, 1.25f);
                _dx11.D2DRenderTarget?.DrawLine(end, endRightEnd, _rulerLineBrush, 1.25f);

                // The label is laid out in a box of its own size at its origin, and the layout is
                // disposed after each ruler.
                using (var layout = new TextLayout(_dx11.DWFactory, label.Text, _viewportLabelsTextFormat, label.Size.X, label.Size.Y))
                {
                    _dx11.D2DRenderTarget?.DrawTextLayout(new SharpDX.Vector2(label.Origin.X, label.Origin.Y), layout, _rulerLabelColorBrush);
                }
            }
        }

        private void RenderActiveViewportSceneCanvasObjects()
        {
            _dx11.SetScreenShotFinalBufferRenderPassNoDepthBuffer();
            _dx11.Context.Rasterizer.SetViewport(0, 0, _screenShotWidth, _screenShotHeight, 0, 1);
        }

        /// <summary>
        /// Converts each scale label from normalised device coordinates, where -1..1 has y pointing
        /// up, into pixels with y pointing down. The layout box is half of Size times the target
        /// size. A brush and text format are created and disposed for every label.
        /// </summary>
        private void RenderScaleTextLabels(RenderTarget d2DRenderTarget, int width, int height)
        {
            if (!UseFakeColors) return;
            foreach (var label in _scale.GetLabels())
            {
                if (label.Text?.Length == 0)
                    continue;
                // The first value becomes the layout's maximum width and the second its maximum
                // height. For example, Size (0.2, 0.1) at 800×600 gives an 80×30 box.
                var h = 0.5f * label.Size.X * width;
                var w = 0.5f * label.Size.Y * height;
                // For example, with an 800×600 target, origin (-1, 1) maps to (0, 0) and origin
                // (0, 0) maps to (400, 300).
                var x = 0.5f * (1.0f + label.Origin.X) * width;
                var y = 0.5f * (1.0f - label.Origin.Y) * height;
                // The brush is created from _dx11.D2DRenderTarget even though drawing uses the
                // target passed in.
                var labelColorBrush = new SolidColorBrush(_dx11.D2DRenderTarget, Color.Black);
                var labelTextFormat = new TextFormat(_dx11.DWFactory, ViewportLabelsFontName, ViewportLabelsFontSize)
                { TextAlignment = TextAlignment.Leading, ParagraphAlignment = ParagraphAlignment.Near };
                var textLayout = new TextLayout(_dx11.DWFactory, label.Text, labelTextFormat, h, w);
                d2DRenderTarget?.DrawTextLayout(new SharpDX.Vector2(x, y), textLayout, labelColorBrush);
                textLayout.Dispose();
                labelTextFormat.Dispose();
                labelColorBrush.Dispose();
            }
        }

        /// <summary>
        /// Draws the label only for activated viewports, into a 200×100 box at the label origin,
        /// with the brush and text format rebuilt on each resize.
        /// </summary>
        private void RenderViewportLabel()
        {
            if (_viewPort == null) return;
            if (!_viewPort.IsActivated())
                return;
            _dx11.SetFinalBufferRenderPassNoDepthBuffer();
            var vL = _viewPort.GetLabel();
            string drawnText;
            var showRenderTime = _developMode && IsActive(_viewPort);
            // RenderTime is set in End, so this shows the previous frame. For example, 16.7 ms
            // gives (int)(1000 / 16.7) = 59 FPS.
            var fps = showRenderTime ? (int)(1000.0f / RenderTime) : 0;
            // The leading space offsets the text from the box edge. In developing mode the active
            // viewport adds two more lines.
            drawnText = !showRenderTime ? " " + vL.Text :
                 $" {vL.Text} \n RenderTime: {RenderTime:0.0} ms \n FPS: {fps}";
            _dx11.D2DRenderTarget?.DrawText(
                drawnText,
                _viewportLabelsTextFormat,
                new SharpDX.RectangleF(vL.Origin.X, vL.Origin.Y, 200, 100),
                _viewportLabelsColorBrush, DrawTextOptions.NoSnap, MeasuringMode.GdiNatural);
        }

        /// <summary>
        /// The final buffer is resolved before it is presented with the interval chosen in the
        /// constructor.
        /// </summary>
        private void SwapBuffers()
        {
            _dx11.ResolveFinalBuffer();
            _dx11.Present(_vSyncParam);
        }

        /// <summary>
        /// This method and the glow-only one below split the frame's tasks by _glowSet into two
        /// complementary sets. For example, {Selection, LumsGlow} becomes {Selection} here and
        /// {LumsGlow} in the other.
        /// </summary>
        private Dictionary<ShaderId, RenderTask> GetRenderTasksExcludingGlowSet()
        {
            var renderTasksExcludingGlowSet = new Dictionary<ShaderId, RenderTask>();
            foreach (var (shaderId, renderTask) in _renderFrame.RenderTasks)
            {
                if (!_glowSet.Contains(shaderId))
                {
                    renderTasksExcludingGlowSet.Add(shaderId, renderTask);
                }
            }

            return renderTasksExcludingGlowSet;
        }

        /// <summary>
        /// Keeps exactly the tasks whose shader id is in _glowSet.
        /// </summary>
        private Dictionary<ShaderId, RenderTask> GetRenderTasksGlowSetOnly()
        {
            var renderTasksGlowSetOnly = new Dictionary<ShaderId, RenderTask>();
            foreach (var (shaderId, renderTask) in _renderFrame.RenderTasks)
            {
                if (_glowSet.Contains(shaderId))
                {
                    renderTasksGlowSetOnly.Add(shaderId, renderTask);
                }
            }

            return renderTasksGlowSetOnly;
        }

        /// <summary>
        /// Wraps the frame's Selection task in a one-entry dictionary. The indexer throws
        /// KeyNotFoundException when the frame has no Selection task.
        /// </summary>
        private Dictionary<ShaderId, RenderTask> GetRenderTasksForSelectedObjects()
        {
            return new Dictionary<ShaderId, RenderTask>()
            {
                {
                    ShaderId.Selection, _renderFrame.RenderTasks[ShaderId.Selection]
                },
            };
        }

        /// <summary>
        /// Each non-empty task gets a shader program chosen by its shader id, the pass, the fill
        /// mode and the lighting toggles. A new drawer is built for each task, so toggle changes
        /// apply from the next pass.
        /// </summary>
        private void PerformRenderTasks(Dictionary<ShaderId, RenderTask> renderTasks, RenderPassId renderStage, FillMode fillMode, bool is2DMode)
        {
            foreach (var (shaderId, renderTask) in renderTasks)
            {
                // Empty tasks are skipped before a program is selected.
                if (renderTask.IsEmpty) continue;
                var shaderProgram = ShaderProgramSelector.GetShaderProgram(
                    shaderId,
                    _shaders,
                    renderStage,
                    fillMode,
                    IsEnvironmentLightOn,
                    IsLampsOn,
                    UseFakeColors);
                // The drawer carries the current shader data, so camera values set just before
                // this pass are used.
                var sceneObjectsDrawer = GetSceneObjectsDrawer(shaderId, shaderProgram, fillMode, is2DMode);
                renderTask.Perform(sceneObjectsDrawer, renderStage);
            }
        }

        /// <summary>
        /// The cull mode is Front whenever back-face culling is on, except for Blob objects, which
        /// are never culled. With culling off, every shader uses None.
        /// </summary>
        private SceneObjectsDrawer GetSceneObjectsDrawer(ShaderId shaderId, DxShaderProgram shaderProgram, FillMode fillMode,
            bool is2DMode)
        {
            var cullMode = CullMode.None;
            // Blob is the only shader id exempt from culling.
            if (UseBackFaceCulling && shaderId != ShaderId.Blob)
            {
                cullMode = CullMode.Front;
            }
            return new SceneObjectsDrawer(_dx11, shaderProgram, _shaderData, cullMode, false, fillMode, is2DMode);
        }

        /// <summary>
        /// Created on first use and then reused. Each later call refreshes its shader data with the
        /// current values.
        /// </summary>
        private GraphicObjectsDrawer graphicObjectsDrawer;

        private void RenderGraphicObjects(IEnumerable<DxGraphicObject> graphicObjects, ViewPort
            renderedViewport, RenderPassId renderStage)
        {
            // Without this refresh, the drawer would keep the shader data from the call that
            // created it.
            if (graphicObjectsDrawer == null)
            {
                graphicObjectsDrawer = new GraphicObjectsDrawer(_dx11, _shaders, _shaderData);
            }
            else
            {
                graphicObjectsDrawer.SetShaderData(_shaderData);
            }
            // The index is always the current viewport's id, even while a different viewport is
            // being drawn.
            var viewportIndex = _viewportsManager.GetCurrentViewportId();
            foreach (var graphicObject in graphicObjects)
            {
                // Null entries and objects with no instances are skipped.
                if (graphicObject == null) continue;
                if (graphicObject.InstanceCount > 0)
                {
                    graphicObjectsDrawer.Draw(graphicObject, renderedViewport, renderStage, viewportIndex);
                }
            }
        }

        /// <summary>
        /// Limits rasterisation to the viewport's pixel rectangle with a depth range of 0 to 1.
        /// This is how several viewports share one final buffer.
        /// </summary>
        private void SetRasterizerViewport(ViewPort renderedViewport)
        {
            var viewportOrigin = renderedViewport.GetOrigin();
            var viewportSize = renderedViewport.GetSize();
            _dx11.Context.Rasterizer.SetViewport(viewportOrigin.X, viewportOrigin.Y, viewportSize.X, viewportSize.Y, 0, 1);
        }

        /// <summary>
        /// Copies the camera data and the window and viewport sizes into the shared shader data,
        /// and recomputes the voxel, lamp and shadow flags from the current toggles. The pass
        /// methods call it before drawing so each viewport uses its own camera.
        /// </summary>
        private void UpdateCommonShaderData(RenderViewParameters renderViewParameters)
        {
            var cameraPosition = renderViewParameters.From;
            var view = renderViewParameters.View;
            var projection = renderViewParameters.Proj;
            var viewProj = renderViewParameters.ViewProj;
            // The matrices are stored transposed, so shaders must read them in that layout.
            _shaderData.View = Matrix4x4.Transpose(view);
            _shaderData.Proj = Matrix4x4.Transpose(projection);
            _shaderData.ViewProj = Matrix4x4.Transpose(viewProj);
            _shaderData.CameraPos = new Vector4(cameraPosition, 1.0f);
            // Parameters4.YZ holds the full window size, while Parameters2.XY holds this
            // viewport's absolute size.
            _shaderData.Parameters4.Y = Width;
            _shaderData.Parameters4.Z = Height;
            _shaderData.Parameters2.X = renderViewParameters.ViewportAbsoluteSize.X;
            _shaderData.Parameters2.Y = renderViewParameters.ViewportAbsoluteSize.Y;
            _shaderData.Parameters2.Z = UseVoxels ? 1.0f : 0.0f;
            _shaderData.Parameters2.W = IsLampsOn ? 1.0f : 0.0f;
            // The shadow flag is 1 only when lamps and shadows are on and no transformation is in
            // progress. For example, lamps on and shadows on while transforming gives 0.
            _shaderData.Parameters3.X = IsLampsOn && UseShadows && !_transformationMode ? 1.0f : 0.0f;
        }

        /// <summary>
        /// Returns at once unless a capture was requested. Otherwise the old bitmap is disposed
        /// before the new one is stored, then Ready is set and the request cleared.
        /// </summary>
        private void CaptureFinalBufferScreen()
        {
            if (!_needFinalBufferScreenCapture) return;
            FinalBufferScreenCaptureBitmap?.Dispose();
            FinalBufferScreenCaptureBitmap = null;
            FinalBufferScreenCaptureBitmap = _dx11.CaptureFinalBufferScreenToBitmap();
            FinalBufferScreenCaptureReady = true;
            _needFinalBufferScreenCapture = false;
        }

        /// <summary>
        /// Runs inside RenderScreenShot after the screenshot targets are drawn.
        /// </summary>
        private void CaptureActiveViewportSceneScreen()
        {
            if (!_needActiveViewportSceneScreenCapture) return;
            ActiveViewportSceneScreenCaptureBitmap?.Dispose();
            ActiveViewportSceneScreenCaptureBitmap = null;
            // The finally block marks the capture ready and clears the request even when the
            // capture throws. In that case the bitmap stays null.
            try
            {
                ActiveViewportSceneScreenCaptureBitmap = _dx11.CaptureActiveViewportSceneScreenToBitmap();
            }
            finally
            {
                ActiveViewportSceneScreenCaptureReady = true;
                _needActiveViewportSceneScreenCapture = false;
            }
        }

        /// <summary>
        /// Direct2D brushes belong to the render target that created them, so they are rebuilt from
        /// the current target after every buffer resize. With no target, the error is logged and
        /// the old objects are kept.
        /// </summary>
        private void InitViewportLabelsTextRendering()
        {
            if (_dx11.D2DRenderTarget == null)
            {
                LogManager.GetCurrentClassLogger().Error($"_dx11.D2DRenderTarget == null");
                return;
            }
            // Each old object is disposed before it is replaced.
            _viewportLabelsColorBrush?.Dispose();
            _viewportLabelsColorBrush = new SolidColorBrush(_dx11.D2DRenderTarget, Color.White);
            _rulerLabelColorBrush?.Dispose();
            _rulerLabelColorBrush = new SolidColorBrush(_dx11.D2DRenderTarget, Color.White);
            _rulerLineBrush?.Dispose();
            _rulerLineBrush = new SolidColorBrush(_dx11.D2DRenderTarget, Color.Yellow);
            _viewportLabelsTextFormat?.Dispose();
            _viewportLabelsTextFormat = new TextFormat(_dx11.DWFactory, ViewportLabelsFontName, ViewportLabelsFontSize)
            { TextAlignment = TextAlignment.Leading, ParagraphAlignment = ParagraphAlignment.Near };
        }

        /// <summary>
        /// The buffers are resized first, so the brushes are created from the render target that
        /// exists after the resize.
        /// </summary>
        private void ResizeBuffers(int width, int height)
        {
            _dx11.ResizeBuffers(width, height);
            InitViewportLabelsTextRendering();
        }

        /// <summary>
        /// Clears only the light unit's data; graphic objects and shadow maps are left as they are.
        /// </summary>
        public void Clear()
        {
            _lightsProcessingUnit.Clear();
        }
    }
}
