/*
 * Owns a hardware Direct3D 11 device, its immediate context, a windowed swap chain and many
 * offscreen colour, depth and shader-resource textures for a multi-pass renderer. It also holds
 * Direct2D and DirectWrite factories for drawing onto the finished image. The calls run in order:
 * CheckHardware fills the static multisampling table, Init creates the device and factories,
 * SetWindow creates the swap chain, ResizeBuffers builds the on-screen textures, and
 * ResizeScreenShotBuffers builds a screenshot set sized from the on-screen final buffer. Each
 * frame the caller picks targets with the Set...RenderPass methods, clears them, binds earlier
 * results to pixel-shader slots 7 and 8, then calls ResolveFinalBuffer and Present. Captures copy
 * a final buffer through a CPU-readable staging texture into a GDI+ bitmap.
 */
#nullable disable

namespace AlbeDor.Engine3D.Renderer.Core.DirectX;

using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Numerics;
using global::AlbeDor.Engine3D.Renderer.Helpers.DirectX;
using global::SharpDX.Direct2D1;
using global::SharpDX.Direct3D;
using global::SharpDX.Direct3D11;
using global::SharpDX.DirectWrite;
using global::SharpDX.DXGI;
using global::SharpDX.Mathematics.Interop;
using NLog;
using Device = global::SharpDX.Direct3D11.Device;
using Format = global::SharpDX.DXGI.Format;
using Factory = global::SharpDX.DXGI.Factory;
using PixelFormat = global::SharpDX.Direct2D1.PixelFormat;
using Usage = global::SharpDX.DXGI.Usage;
using FeatureLevel = global::SharpDX.Direct3D.FeatureLevel;
using D2DRenderTarget = global::SharpDX.Direct2D1.RenderTarget;
using SharpDX;
using global::AlbeDor.Engine3D.Core.Settings;
using global::AlbeDor.Global;
using System;
using System.Linq;
using global::AlbeDor.Engine3D.Resources;

public class Dx11 : IDisposable
{
    #region Private members

    /// <summary>
    /// CheckFeatures rejects any device whose feature level is below this, so both Init and
    /// CheckHardware fail on such hardware.
    /// </summary>
    private const FeatureLevel RequiredFeatureLevel = FeatureLevel.Level_11_0;
    /// <summary>
    /// Numerator and denominator of the 60/1 rate placed in the swap chain mode description through
    /// RefreshRate.
    /// </summary>
    private const int RefreshRateNumerator = 60;
    private const int RefreshRateDenominator = 1;
    /// <summary>
    /// BGRA layout used for the swap chain, final, back, blur and outlining textures. CheckFeatures
    /// requires render-target support for it. Its byte order also matches the GDI+ Format32bppArgb
    /// bitmaps built by the capture code, so rows can be copied without swizzling.
    /// </summary>
    private const Format OutputFormat = Format.B8G8R8A8_UNorm;
    /// <summary>
    /// Single 32-bit float channel, used for the glow mask and selection textures rather than a
    /// colour format.
    /// </summary>
    private const Format SelectionBufferFormat = Format.R32_Float;
    /// <summary>
    /// 32-bit float depth with 8-bit stencil. Every depth buffer here uses it, and every
    /// Clear...DepthStencilView method clears both parts.
    /// </summary>
    private const Format DepthBufferFormat = Format.D32_Float_S8X24_UInt;

    #endregion

    #region SwapChainBuffers

    /// <summary>
    /// Size last passed to ResizeBuffers. Both are assigned only after every texture has been
    /// built, so an exception during a rebuild leaves the previous values.
    /// </summary>
    private int Width { get; set; }
    private int Height { get; set; }
    /// <summary>
    /// Buffer 0 of the swap chain, fetched again after each swap chain resize. ResolveFinalBuffer
    /// writes the finished frame into it.
    /// </summary>
    private Texture2D _swapChainBuffer = null;
    private Texture2D _swapChainDepthBuffer = null;
    private RenderTargetView _swapChainRenderView = null;
    private DepthStencilView _swapChainDepthView = null;
    /// <summary>
    /// Target holding the composed frame, multisampled when GetSampleDescription allows it.
    /// Direct2D draws onto it through _finalBufferSurface, and ResolveFinalBuffer copies it into
    /// the swap chain buffer.
    /// </summary>
    private Texture2D _finalBuffer = null;
    private Texture2D _finalDepthBuffer = null;
    private RenderTargetView _finalRenderView = null;
    private DepthStencilView _finalDepthView = null;
    /// <summary>
    /// Screenshot twins of the final buffer and its depth buffer. ResizeScreenShotBuffers sizes
    /// them separately from the window but gives them the on-screen final buffer's sample
    /// description.
    /// </summary>
    private Texture2D _screenShotFinalBuffer = null;
    private Texture2D _screenShotFinalDepthBuffer = null;
    private RenderTargetView _screenShotFinalRenderView = null;
    private DepthStencilView _screenShotFinalDepthView = null;
    /// <summary>
    /// DXGI surface views of the two final buffers that the Direct2D render targets wrap. The
    /// dispose methods release them before the textures they came from.
    /// </summary>
    private global::SharpDX.DXGI.Surface _finalBufferSurface = null;
    private global::SharpDX.DXGI.Surface _screenShotFinalBufferSurface = null;
    #endregion

    #region BackBuffers

    /// <summary>
    /// Back buffer with the same sample description as the final buffer. A multisampled texture
    /// cannot be read as an ordinary texture, so SetBackBufferTextureAsShaderResource first
    /// resolves it into _resolveTexture.
    /// </summary>
    private Texture2D _backBuffer = null;
    private Texture2D _backDepthBuffer = null;
    private RenderTargetView _backRenderView = null;
    private DepthStencilView _backDepthView = null;
    private ShaderResourceView _backBufferTexture2DView = null;
    private Texture2D _screenShotBackBuffer = null;
    private Texture2D _screenShotBackDepthBuffer = null;
    private RenderTargetView _screenShotBackRenderView = null;
    private DepthStencilView _screenShotBackDepthView = null;
    private ShaderResourceView _screenShotBackBufferTexture2DView = null;

    /// <summary>
    /// Single-sample textures that receive the resolve of the back buffers before they are bound to
    /// pixel-shader slot 8.
    /// </summary>
    private Texture2D _resolveTexture = null;
    private ShaderResourceView _resolveTextureView = null;
    private Texture2D _screenShotResolveTexture = null;
    private ShaderResourceView _screenShotResolveTextureView = null;

    #endregion

    #region LowResPassBuffers

    /// <summary>
    /// Low-res pass textures. They are always single-sampled and take the final buffer's width and
    /// height, so a shader can read them directly through slot 7.
    /// </summary>
    private Texture2D _lowResPassBuffer = null;
    private RenderTargetView _lowResPassRenderView = null;
    private Texture2D _lowResPassDepthBuffer = null;
    private DepthStencilView _lowResPassDepthView = null;
    private ShaderResourceView _lowResPassBufferTexture2DView = null;
    private Texture2D _screenShotLowResPassBuffer = null;
    private RenderTargetView _screenShotLowResPassRenderView = null;
    private Texture2D _screenShotLowResPassDepthBuffer = null;
    private DepthStencilView _screenShotLowResPassDepthView = null;
    private ShaderResourceView _screenShotLowResPassBufferTexture2DView = null;
    /// <summary>
    /// Glow mask written as a second render target alongside the low-res pass colour.
    /// ClearLowResRenderView always resets it to white, and it is read back through slot 8.
    /// </summary>
    private Texture2D _glowMaskBuffer = null;
    private RenderTargetView _glowMaskRenderView = null;
    private ShaderResourceView _glowMaskBufferTexture2DView = null;
    private Texture2D _screenShotGlowMaskBuffer = null;
    private RenderTargetView _screenShotGlowMaskRenderView = null;
    private ShaderResourceView _screenShotGlowMaskBufferTexture2DView = null;

    #endregion

    #region HorizBlurPassBuffers

    /// <summary>
    /// Horizontal blur target: single-sampled, at the final buffer's size, and read back through
    /// slot 7 with the glow mask in slot 8.
    /// </summary>
    private Texture2D _horizBlurPassBuffer = null;
    private RenderTargetView _horizBlurPassRenderView = null;
    private Texture2D _horizBlurPassDepthBuffer = null;
    private DepthStencilView _horizBlurPassDepthView = null;
    private ShaderResourceView _horizBlurPassBufferTexture2DView = null;
    private Texture2D _screenShotHorizBlurPassBuffer = null;
    private RenderTargetView _screenShotHorizBlurPassRenderView = null;
    private Texture2D _screenShotHorizBlurPassDepthBuffer = null;
    private DepthStencilView _screenShotHorizBlurPassDepthView = null;
    private ShaderResourceView _screenShotHorizBlurPassBufferTexture2DView = null;

    #endregion

    #region VertBlurPassBuffers

    /// <summary>
    /// Vertical blur target, built like the horizontal one and read back through slot 7 only.
    /// </summary>
    private Texture2D _vertBlurPassBuffer = null;
    private RenderTargetView _vertBlurPassRenderView = null;
    private Texture2D _vertBlurPassDepthBuffer = null;
    private DepthStencilView _vertBlurPassDepthView = null;
    private ShaderResourceView _vertBlurPassBufferTexture2DView = null;

    #endregion

    #region VertBlurPassBuffers

    /// <summary>
    /// Screenshot twins of the vertical blur textures, sized from the screenshot final buffer.
    /// </summary>
    private Texture2D _screenShotVertBlurPassBuffer = null;
    private RenderTargetView _screenShotVertBlurPassRenderView = null;
    private Texture2D _screenShotVertBlurPassDepthBuffer = null;
    private DepthStencilView _screenShotVertBlurPassDepthView = null;
    private ShaderResourceView _screenShotVertBlurPassBufferTexture2DView = null;

    #endregion

    #region OutliningPassBuffers

    /// <summary>
    /// Outlining pass textures. Direct3D 11 does not let a resource be read as a shader resource
    /// while it is bound as a render target. The Copy twin below lets a pass sample one texture
    /// through slot 7 while drawing into the other.
    /// </summary>
    private Texture2D _outliningPassBuffer = null;
    private RenderTargetView _outliningPassRenderView = null;
    private Texture2D _outliningPassDepthBuffer = null;
    private DepthStencilView _outliningPassDepthView = null;
    private ShaderResourceView _outliningPassBufferTexture2DView = null;

    /// <summary>
    /// Second outlining set, built from the same description as the first so the two can alternate
    /// between reading and writing.
    /// </summary>
    private Texture2D _outliningPassBufferCopy = null;
    private RenderTargetView _outliningPassRenderViewCopy = null;
    private Texture2D _outliningPassDepthBufferCopy = null;
    private DepthStencilView _outliningPassDepthViewCopy = null;
    private ShaderResourceView _outliningPassBufferTexture2DViewCopy = null;

    /// <summary>
    /// Selection texture in the single float channel format, single-sampled so shaders can read it
    /// through slot 7.
    /// </summary>
    private Texture2D _selectionRenderBuffer = null;
    private RenderTargetView _selectionRenderView = null;
    private Texture2D _selectionDepthBuffer = null;
    private DepthStencilView _selectionDepthView = null;
    private ShaderResourceView _selectionBufferView = null;

    /// <summary>
    /// Copy twin of the selection texture, with its own depth buffer, built from the same
    /// descriptions.
    /// </summary>
    private Texture2D _selectionRenderBufferCopy = null;
    private RenderTargetView _selectionRenderViewCopy = null;
    private Texture2D _selectionDepthBufferCopy = null;
    private DepthStencilView _selectionDepthViewCopy = null;
    private ShaderResourceView _selectionBufferViewCopy = null;

    /// <summary>
    /// Horizontal blur stage for the outlining result, always single-sampled.
    /// </summary>
    private Texture2D _outliningHorizBlurPassBuffer = null;
    private RenderTargetView _outliningHorizBlurPassRenderView = null;
    private Texture2D _outliningHorizBlurPassDepthBuffer = null;
    private DepthStencilView _outliningHorizBlurPassDepthView = null;
    private ShaderResourceView _outliningHorizBlurPassBufferTexture2DView = null;

    /// <summary>
    /// Vertical blur stage for the outlining result. It can also be bound without a depth buffer.
    /// </summary>
    private Texture2D _outliningVertBlurPassBuffer = null;
    private RenderTargetView _outliningVertBlurPassRenderView = null;
    private Texture2D _outliningVertBlurPassDepthBuffer = null;
    private DepthStencilView _outliningVertBlurPassDepthView = null;
    private ShaderResourceView _outliningVertBlurPassBufferTexture2DView = null;

    #endregion

    /// <summary>
    /// 60 Hz refresh rate used in CreateSwapChainDescription; IsWindowed is true there.
    /// </summary>
    private static readonly Rational RefreshRate = new Rational(RefreshRateNumerator, RefreshRateDenominator);
    /// <summary>
    /// One sample at quality 0, which means no multisampling. It is used for every texture that
    /// shaders sample directly and as the fallback in GetSampleDescription.
    /// </summary>
    private static readonly SampleDescription NoMultisampling = new SampleDescription(1, 0);
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Static map from sample count to the highest valid quality index for OutputFormat, shared by
    /// all instances. Only CheckHardware fills it. While it is null, CheckMultiSampling fails, so
    /// ResizeBuffers builds single-sampled final and back buffers even when the setting asks for
    /// multisampling.
    /// </summary>
    private static Dictionary<int, int> _multiSamplingTable = null;

    /// <summary>
    /// Created by SetWindow. While it is null, ResizeBuffers returns at once and no render textures
    /// exist.
    /// </summary>
    private SwapChain _swapChain = null;
    /// <summary>
    /// Created by Init and needed by both resize methods to create the Direct2D render targets.
    /// Init must therefore succeed before either resize is called.
    /// </summary>
    private global::SharpDX.Direct2D1.Factory _d2dFactory = null;

    /// <summary>
    /// Hardware device from Init, and below it the device's immediate context. Every bind, clear,
    /// resolve, copy and map in this class goes through that context.
    /// </summary>
    public global::SharpDX.Direct3D11.Device Device { get; private set; }
    public global::SharpDX.Direct3D11.DeviceContext Context { get; private set; }
    public global::SharpDX.DirectWrite.Factory DWFactory { get; private set; }
    /// <summary>
    /// Direct2D targets over the on-screen and screenshot final buffers. Each resize disposes and
    /// recreates the matching one, so a reference taken before a resize must be fetched again
    /// afterwards.
    /// </summary>
    public D2DRenderTarget D2DRenderTarget { get; private set; }
    public D2DRenderTarget D2DScreenShotRenderTarget { get; private set; }

    /// <summary>
    /// Project settings stored by Init. Only the MultiSampling flag is read here:
    /// GetSampleDescription uses it for buffer creation and CaptureScreenBufferToTexture uses it to
    /// choose between a copy and a resolve.
    /// </summary>
    RenderingSettings_Project _renderingSettings;

    /// <summary>
    /// Creates the hardware device and the Direct2D and DirectWrite factories. On success it
    /// returns true with resultString left at OK. On failure it returns false with a message, and
    /// the factories are not created.
    /// </summary>
    public bool Init(RenderingSettings_Project renderingSettings, out string resultString)
    {
        resultString = "OK";

        _renderingSettings = renderingSettings;

        try
        {
            // BgraSupport is what allows Direct2D to render into this device's BGRA textures.
            // Unlike CreateDevice, this path never adds the debug layer.
            var deviceCreationFlags = DeviceCreationFlags.BgraSupport;

            Device = new global::SharpDX.Direct3D11.Device(DriverType.Hardware, deviceCreationFlags);
            Context = Device.ImmediateContext;
        }
        catch (Exception ex)
        {
            // Only the HRESULT goes to the log. The caller receives the localized resource
            // message, not the exception text.
            var result = global::SharpDX.Result.GetResultFromException(ex);
            resultString = Resources.Excep_CreateDirect3DDevice; 

            _logger.Error($"DX11.CreateDevice ERROR: \nresult: {result}" +
                $"\nmessage: {resultString}");

            return false;
        }

        // This runs the same format and level test as CheckHardware, but it does not touch the
        // multisampling table. If it fails, Device stays assigned and is released later by
        // Dispose.
        if (!CheckFeatures(Device))
        {
            resultString = $"Minimum FeatureLevel is {RequiredFeatureLevel}";
            return false;
        }

        // The factories are created only after the device passes the feature check. The
        // DirectWrite factory is of the shared type.
        _d2dFactory = new global::SharpDX.Direct2D1.Factory();
        DWFactory = new global::SharpDX.DirectWrite.Factory(global::SharpDX.DirectWrite.FactoryType.Shared);
        return true;
    }

    /// <summary>
    /// Creates a one-buffer windowed swap chain for the given window handle. It returns false and
    /// logs instead of throwing. ResizeBuffers must still be called before any render target
    /// exists.
    /// </summary>
    public bool SetWindow(IntPtr hwnd, int width, int height, out string resultString)
    {
        resultString = "OK";

        // The swap chain itself is always single-sampled. Multisampling lives in the final buffer,
        // which ResolveFinalBuffer resolves into the swap chain buffer.
        var sampleDescription = new SampleDescription(1, 0);
        var swapChainDesc = CreateSwapChainDescription(hwnd, width, height, sampleDescription);
        try
        {

            // Goes from the device to its DXGI interface, then to its adapter and that adapter's
            // parent factory, so the swap chain comes from the factory that owns the device's
            // adapter. If Init has not run, Device is null and the resulting exception is caught
            // below.
            var dxgiFactory = Device.QueryInterface<global::SharpDX.DXGI.Device1>().Adapter.GetParent<global::SharpDX.DXGI.Factory2>();

            // The width and height passed here only seed the swap chain mode; ResizeBuffers later
            // sets the real buffer size.
            _swapChain = new SwapChain(dxgiFactory, Device, swapChainDesc);

        }
        catch (Exception ex)
        {
            var result = SharpDX.Result.GetResultFromException(ex);
            resultString = Resources.Excep_CreateDirect3DDevice;

            // The failure is logged with the same device-creation resource message that Init uses.
            _logger.Error($"DX11.CreateWithSwapChain ERROR: \nresult: {result} + \nmessage: {resultString}");

            return false;
        }
        return true;
    }

    /// <summary>
    /// Probes the hardware with a temporary device that the finally block disposes on every path.
    /// It returns true only when the device is created and passes CheckFeatures. As side effects it
    /// rebuilds the static multisampling table and clears the debug flag in Helper.
    /// </summary>
    public static bool CheckHardware()
    {
        global::SharpDX.Direct3D11.Device device = null;
        try
        {
            if (CreateDevice(false, out device))
                return CheckFeaturesAndMultisampling(device, false);
        }
        finally
        {
            device?.Dispose();
        }
        return false;
    }

    /// <summary>
    /// Creates a hardware device with BGRA support and, when isDebugMode is set, the Direct3D debug
    /// layer. Any exception is logged and turned into false with device left null.
    /// </summary>
    private static bool CreateDevice(bool isDebugMode, out Device device)
    {
        device = null;

        try
        {
            var deviceCreationFlags = DeviceCreationFlags.BgraSupport;
            if (isDebugMode)
            {
                deviceCreationFlags |= DeviceCreationFlags.Debug;
            }
            device = new Device(DriverType.Hardware, deviceCreationFlags);
        }
        catch (Exception ex)
        {
            var result = global::SharpDX.Result.GetResultFromException(ex);
            var message = Resources.Excep_CreateDirect3DDevice;

            _logger.Error($"DX11.CreateDeviceWithBGRASupport ERROR: \nresult: {result} \nmessage: {message}");

            return false;
        }
        return true;
    }
    /// <summary>
    /// Runs CheckFeatures, then replaces the static multisampling table with one built from this
    /// device and records the debug flag. When the feature check fails, the table and flag stay
    /// unchanged.
    /// </summary>
    private static bool CheckFeaturesAndMultisampling(Device device, bool isDx11DebugEnabled)
    {
        if (!CheckFeatures(device))
        {
            return false;
        }

        // The previous table is cleared before the new one replaces it.
        _multiSamplingTable?.Clear();
        _multiSamplingTable = GetMultiSamplingTable(device);

        Helper.IsDx11DebugEnabled = isDx11DebugEnabled;

        return true;
    }

    /// <summary>
    /// The device passes only when it can render to OutputFormat and its feature level is at least
    /// RequiredFeatureLevel. The format test runs first.
    /// </summary>
    private static bool CheckFeatures(Device device)
    {
        var formatSupport = device.CheckFormatSupport(OutputFormat);
        if (!formatSupport.HasFlag(FormatSupport.RenderTarget))
        {
            return false;
        }

        if (device.FeatureLevel < RequiredFeatureLevel)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Probes sample counts 0 through 31 for OutputFormat. Any count that reports zero quality
    /// levels is left out of the table.
    /// </summary>
    private static Dictionary<int, int> GetMultiSamplingTable(Device device)
    {
        var table = new Dictionary<int, int>();
        const int maxQuality = 32;

        for (var i = 0; i < maxQuality; ++i)
        {
            var numQuality = device.CheckMultisampleQualityLevels(OutputFormat, i);
            if (numQuality > 0)
            {
                // The value stored is the highest usable quality index, one less than the level
                // count. For example, a count of 4 reporting 17 levels is stored as 4 → 16.
                table.Add(i, numQuality - 1);
            }
        }
        return table;
    }
    /// <summary>
    /// Accepts a sample description only when the table exists, contains its count, and its quality
    /// does not exceed the stored maximum. For example, with 4 → 16 in the table, (4, 16) passes
    /// and (4, 17) fails.
    /// </summary>
    private static bool CheckMultiSampling(SampleDescription sampleDescription)
    {
        if (_multiSamplingTable == null)
        {
            return false;
        }

        if (!_multiSamplingTable.TryGetValue(sampleDescription.Count, out var quality))
        {
            return false;
        }

        return sampleDescription.Quality <= quality;
    }
    /// <summary>
    /// Queries the support flags of every value of the DXGI Format enum on the given device and
    /// keys them by format.
    /// </summary>
    private static void CheckFormats(Device device)
    {
        var formats = new Dictionary<Format, FormatSupport>();
        foreach (Format format in Enum.GetValues(typeof(Format)))
        {
            formats.Add(format, device.CheckFormatSupport(format));
        }

        string.Join(Environment.NewLine, formats.Select(x => x.ToString()));
    }

    /// <summary>
    /// Shows the swap chain buffer. The argument is the DXGI sync interval: 0 presents at once and
    /// 1 waits for one vertical blank. ResolveFinalBuffer must run first for the frame to appear.
    /// </summary>
    public void Present(int vSyncParam = 0)
    {
        _swapChain.Present(vSyncParam, PresentFlags.None);
    }

    /// <summary>
    /// Rebuilds every on-screen texture and view for a new window size and recreates
    /// D2DRenderTarget. Set... and Clear... methods used before the first call here hit null views.
    /// </summary>
    public void ResizeBuffers(int width, int height)
    {
        if (_swapChain == null)
        {
            return;
        }

        // DXGI refuses to resize a swap chain while references to its buffers are still held. The
        // old swap chain buffer and its views must therefore be released before ResizeBuffers.
        DisposeResources();

        // One buffer with the new size; Format.Unknown keeps the swap chain's existing format.
        _swapChain.ResizeBuffers(1, width, height, Format.Unknown, SwapChainFlags.None);
        _swapChainBuffer = global::SharpDX.Direct3D11.Resource.FromSwapChain<Texture2D>(_swapChain, 0);
        _swapChainRenderView = new RenderTargetView(Device, _swapChainBuffer);

        // Dx11 
        var depthDescP = CreateDepthBufferDescriptionFrom(_swapChainBuffer.Description, DepthBufferFormat);
        // The depth buffer takes the swap chain buffer's size and its single sample, as
        // CreateDepthBufferDescriptionFrom copies the sample description.
        _swapChainDepthBuffer = new Texture2D(Device, depthDescP);
        _swapChainDepthView = new DepthStencilView(Device, _swapChainDepthBuffer);


        // Multisampling 
        var finalSampleDescription = GetSampleDescription();

        // The final buffer takes the swap chain buffer's size with the chosen sample description.
        // For example, if the best table entry is 8 → 0 and the setting is on, the final buffer
        // gets 8 samples at quality 0.
        var finalDesc = CreateBufferDescriptionFrom(_swapChainBuffer.Description, OutputFormat, finalSampleDescription);
        _finalBuffer = new Texture2D(Device, finalDesc);
        _finalRenderView = new RenderTargetView(Device, _finalBuffer);

        // The depth buffer copies the final buffer's sample count. A depth buffer bound with a
        // render target must match its sample count and size.
        var finalDepthDesc = CreateDepthBufferDescriptionFrom(_finalBuffer.Description, DepthBufferFormat);
        _finalDepthBuffer = new Texture2D(Device, finalDepthDesc);
        _finalDepthView = new DepthStencilView(Device, _finalDepthBuffer);

        // The back buffer is built from the final buffer's description, so it matches its size and
        // sample count. That is why SetFinalBufferRenderPassWithBackDepthBuffer can pair the back
        // depth view with the final render view.
        var desc = CreateBufferDescriptionFrom(_finalBuffer.Description, OutputFormat, finalSampleDescription);
        _backBuffer = new Texture2D(Device, desc);
        _backRenderView = new RenderTargetView(Device, _backBuffer);
        // A view on a possibly multisampled texture; pixel-shader binding of the back buffer goes
        // through the resolved copy instead.
        _backBufferTexture2DView = new ShaderResourceView(Device, _backBuffer);

        var depthDesc = CreateDepthBufferDescriptionFrom(_backBuffer.Description, DepthBufferFormat);
        _backDepthBuffer = new Texture2D(Device, depthDesc);
        _backDepthView = new DepthStencilView(Device, _backDepthBuffer);

        // Low-res, blur, outlining and selection textures all take the final buffer's width and
        // height but are forced to single sampling, so shaders can sample them directly.
        var lowResDesc = CreateBufferDescriptionFrom(_finalBuffer.Description, OutputFormat, NoMultisampling);
        _lowResPassBuffer = new Texture2D(Device, lowResDesc);
        _lowResPassRenderView = new RenderTargetView(Device, _lowResPassBuffer);
        _lowResPassBufferTexture2DView = new ShaderResourceView(Device, _lowResPassBuffer);

        // The glow mask uses the float format and is bound beside the low-res colour target as a
        // second render target.
        var selectionBufferDesc = CreateBufferDescriptionFrom(_finalBuffer.Description, SelectionBufferFormat, NoMultisampling);
        _glowMaskBuffer = new Texture2D(Device, selectionBufferDesc);
        _glowMaskRenderView = new RenderTargetView(Device, _glowMaskBuffer);
        _glowMaskBufferTexture2DView = new ShaderResourceView(Device, _glowMaskBuffer);

        var horizBlurDesc = CreateBufferDescriptionFrom(_finalBuffer.Description, OutputFormat, NoMultisampling);
        _horizBlurPassBuffer = new Texture2D(Device, horizBlurDesc);
        _horizBlurPassRenderView = new RenderTargetView(Device, _horizBlurPassBuffer);
        _horizBlurPassBufferTexture2DView = new ShaderResourceView(Device, _horizBlurPassBuffer);

        var vertBlurDesc = CreateBufferDescriptionFrom(_finalBuffer.Description, OutputFormat, NoMultisampling);
        _vertBlurPassBuffer = new Texture2D(Device, vertBlurDesc);
        _vertBlurPassRenderView = new RenderTargetView(Device, _vertBlurPassBuffer);
        _vertBlurPassBufferTexture2DView = new ShaderResourceView(Device, _vertBlurPassBuffer);

        // The depth buffers for the single-sampled passes inherit sample count 1 from their colour
        // buffers.
        var lowResDepthDesc = CreateDepthBufferDescriptionFrom(_lowResPassBuffer.Description, DepthBufferFormat);
        _lowResPassDepthBuffer = new Texture2D(Device, lowResDepthDesc);
        _lowResPassDepthView = new DepthStencilView(Device, _lowResPassDepthBuffer);

        var horizBlurDepthDesc = CreateDepthBufferDescriptionFrom(_horizBlurPassBuffer.Description, DepthBufferFormat);
        _horizBlurPassDepthBuffer = new Texture2D(Device, horizBlurDepthDesc);
        _horizBlurPassDepthView = new DepthStencilView(Device, _horizBlurPassDepthBuffer);

        var vertBlurDepthDesc = CreateDepthBufferDescriptionFrom(_vertBlurPassBuffer.Description, DepthBufferFormat);
        _vertBlurPassDepthBuffer = new Texture2D(Device, vertBlurDepthDesc);
        _vertBlurPassDepthView = new DepthStencilView(Device, _vertBlurPassDepthBuffer);

        // Selection on Multisampling only works on backBuffer, since RenderTargetView cannot have multisampling and be resource view
        var outliningBufferDesc = CreateBufferDescriptionFrom(_finalBuffer.Description, OutputFormat, NoMultisampling);
        _outliningPassBuffer = new Texture2D(Device, outliningBufferDesc);
        _outliningPassRenderView = new RenderTargetView(Device, _outliningPassBuffer);
        _outliningPassBufferTexture2DView = new ShaderResourceView(Device, _outliningPassBuffer);

        // The copy reuses the outlining description, so the two outlining textures are identical
        // in size and format.
        _outliningPassBufferCopy = new Texture2D(Device, outliningBufferDesc);
        _outliningPassRenderViewCopy = new RenderTargetView(Device, _outliningPassBufferCopy);
        _outliningPassBufferTexture2DViewCopy = new ShaderResourceView(Device, _outliningPassBufferCopy);

        // Selection on Multisampling only works on backBuffer, since RenderTargetView cannot have multisampling and be resource view
        var selectionBufferDesc2 = CreateBufferDescriptionFrom(_finalBuffer.Description, SelectionBufferFormat, NoMultisampling);
        _selectionRenderBuffer = new Texture2D(Device, selectionBufferDesc2);
        _selectionRenderView = new RenderTargetView(Device, _selectionRenderBuffer);
        _selectionBufferView = new ShaderResourceView(Device, _selectionRenderBuffer);

        // Both selection textures share one description.
        _selectionRenderBufferCopy = new Texture2D(Device, selectionBufferDesc2);
        _selectionRenderViewCopy = new RenderTargetView(Device, _selectionRenderBufferCopy);
        _selectionBufferViewCopy = new ShaderResourceView(Device, _selectionRenderBufferCopy);

        var outliningHorizBlurDesc = CreateBufferDescriptionFrom(_finalBuffer.Description, OutputFormat, NoMultisampling);
        _outliningHorizBlurPassBuffer = new Texture2D(Device, outliningHorizBlurDesc);
        _outliningHorizBlurPassRenderView = new RenderTargetView(Device, _outliningHorizBlurPassBuffer);
        _outliningHorizBlurPassBufferTexture2DView = new ShaderResourceView(Device, _outliningHorizBlurPassBuffer);

        var outliningVertBlurDesc = CreateBufferDescriptionFrom(_finalBuffer.Description, OutputFormat, NoMultisampling);
        _outliningVertBlurPassBuffer = new Texture2D(Device, outliningVertBlurDesc);
        _outliningVertBlurPassRenderView = new RenderTargetView(Device, _outliningVertBlurPassBuffer);
        _outliningVertBlurPassBufferTexture2DView = new ShaderResourceView(Device, _outliningVertBlurPassBuffer);

        var outliningPassDepthDesc = CreateDepthBufferDescriptionFrom(_outliningPassBuffer.Description, DepthBufferFormat);
        _outliningPassDepthBuffer = new Texture2D(Device, outliningPassDepthDesc);
        _outliningPassDepthView = new DepthStencilView(Device, _outliningPassDepthBuffer);

        // Both outlining depth buffers share one description, so either depth view can pair with
        // either outlining colour view.
        _outliningPassDepthBufferCopy = new Texture2D(Device, outliningPassDepthDesc);
        _outliningPassDepthViewCopy = new DepthStencilView(Device, _outliningPassDepthBufferCopy);

        var selectionPassDepthDesc = CreateDepthBufferDescriptionFrom(_selectionRenderBuffer.Description, DepthBufferFormat);
        _selectionDepthBuffer = new Texture2D(Device, selectionPassDepthDesc);
        _selectionDepthView = new DepthStencilView(Device, _selectionDepthBuffer);

        // Both selection depth buffers share one description.
        _selectionDepthBufferCopy = new Texture2D(Device, selectionPassDepthDesc);
        _selectionDepthViewCopy = new DepthStencilView(Device, _selectionDepthBufferCopy);

        var outliningHorizBlurPassDepthDesc = CreateDepthBufferDescriptionFrom(_outliningHorizBlurPassBuffer.Description, DepthBufferFormat);
        _outliningHorizBlurPassDepthBuffer = new Texture2D(Device, outliningHorizBlurPassDepthDesc);
        _outliningHorizBlurPassDepthView = new DepthStencilView(Device, _outliningHorizBlurPassDepthBuffer);

        var outliningVertBlurPassDepthDesc = CreateDepthBufferDescriptionFrom(_outliningVertBlurPassBuffer.Description, DepthBufferFormat);
        _outliningVertBlurPassDepthBuffer = new Texture2D(Device, outliningVertBlurPassDepthDesc);
        _outliningVertBlurPassDepthView = new DepthStencilView(Device, _outliningVertBlurPassDepthBuffer);

        // A single-sample copy of the back buffer's size and format, which
        // SetBackBufferTextureAsShaderResource resolves into.
        var resolveTextureDesc = CreateResolveTextureDescriptionFrom(_backBuffer.Description);
        _resolveTexture = new Texture2D(Device, resolveTextureDesc);
        _resolveTextureView = new ShaderResourceView(Device, _resolveTexture);

        // The Direct2D target uses the final buffer's format with premultiplied alpha at 96 DPI.
        // Direct2D output therefore lands in the multisampled final buffer and is resolved with
        // the 3D image.
        var d2dRenderTargetProperties = GetRenderTargetProperties(_finalBuffer.Description.Format);
        // The Direct2D render target wraps this DXGI surface of the final buffer.
        _finalBufferSurface = _finalBuffer.QueryInterface<global::SharpDX.DXGI.Surface>();

        D2DRenderTarget = new D2DRenderTarget(_d2dFactory, _finalBufferSurface, d2dRenderTargetProperties);

        // Recorded only after every resource above exists.
        Width = width;
        Height = height;
    }

    /// <summary>
    /// Rebuilds the screenshot textures at a requested size, independent of the window. It copies
    /// sample description, usage and option flags from _finalBuffer, so ResizeBuffers must have run
    /// first. The outlining and selection textures have no screenshot twins.
    /// </summary>
    public void ResizeScreenShotBuffers(int screenShotWidth, int screenShotHeight)
    {
        // sanity checks
        if (screenShotWidth <= 0) screenShotWidth = 1;
        if (screenShotHeight <= 0) screenShotHeight = 1;

        // Sizes of zero or below are first raised to 1; for example, a request of 0 × 600 becomes
        // 1 × 600. The old screenshot set is then released.
        DisposeScreenShotResources();

        // Multisampling stuff
        var screenShotFinalDesc = CreateBufferDescriptionFrom(_finalBuffer.Description, screenShotWidth, screenShotHeight, OutputFormat, _finalBuffer.Description.SampleDescription);
        // The overload with explicit width and height is used here, because the on-screen final
        // buffer has the window's size.
        _screenShotFinalBuffer = new Texture2D(Device, screenShotFinalDesc);
        _screenShotFinalRenderView = new RenderTargetView(Device, _screenShotFinalBuffer);

        var screenShotFinalDepthDesc = CreateDepthBufferDescriptionFrom(_screenShotFinalBuffer.Description, DepthBufferFormat);
        _screenShotFinalDepthBuffer = new Texture2D(Device, screenShotFinalDepthDesc);
        _screenShotFinalDepthView = new DepthStencilView(Device, _screenShotFinalDepthBuffer);

        // The screenshot back buffer copies the screenshot final buffer's size and sample count,
        // as the on-screen pair does.
        var screenShotDesc = CreateBufferDescriptionFrom(_screenShotFinalBuffer.Description, OutputFormat, _finalBuffer.Description.SampleDescription);
        _screenShotBackBuffer = new Texture2D(Device, screenShotDesc);
        _screenShotBackRenderView = new RenderTargetView(Device, _screenShotBackBuffer);
        _screenShotBackBufferTexture2DView = new ShaderResourceView(Device, _screenShotBackBuffer);

        var screenShotDepthDesc = CreateDepthBufferDescriptionFrom(_screenShotBackBuffer.Description, DepthBufferFormat);
        _screenShotBackDepthBuffer = new Texture2D(Device, screenShotDepthDesc);
        _screenShotBackDepthView = new DepthStencilView(Device, _screenShotBackDepthBuffer);

        // A single-sample texture for resolving the screenshot back buffer before it is bound to
        // slot 8.
        var screenShotResolveTextureDesc = CreateResolveTextureDescriptionFrom(_screenShotBackBuffer.Description);
        _screenShotResolveTexture = new Texture2D(Device, screenShotResolveTextureDesc);
        _screenShotResolveTextureView = new ShaderResourceView(Device, _screenShotResolveTexture);

        // The screenshot pass textures are single-sampled at the screenshot size, matching the
        // on-screen layout.
        var screenShotLowResDesc = CreateBufferDescriptionFrom(_screenShotFinalBuffer.Description, OutputFormat, NoMultisampling);
        _screenShotLowResPassBuffer = new Texture2D(Device, screenShotLowResDesc);
        _screenShotLowResPassRenderView = new RenderTargetView(Device, _screenShotLowResPassBuffer);
        _screenShotLowResPassBufferTexture2DView = new ShaderResourceView(Device, _screenShotLowResPassBuffer);

        var screenShotSelectionBufferDesc = CreateBufferDescriptionFrom(_screenShotFinalBuffer.Description, SelectionBufferFormat, NoMultisampling);
        _screenShotGlowMaskBuffer = new Texture2D(Device, screenShotSelectionBufferDesc);
        _screenShotGlowMaskRenderView = new RenderTargetView(Device, _screenShotGlowMaskBuffer);
        _screenShotGlowMaskBufferTexture2DView = new ShaderResourceView(Device, _screenShotGlowMaskBuffer);

        var screenShotHorizBlurDesc = CreateBufferDescriptionFrom(_screenShotFinalBuffer.Description, OutputFormat, NoMultisampling);
        _screenShotHorizBlurPassBuffer = new Texture2D(Device, screenShotHorizBlurDesc);
        _screenShotHorizBlurPassRenderView = new RenderTargetView(Device, _screenShotHorizBlurPassBuffer);
        _screenShotHorizBlurPassBufferTexture2DView = new ShaderResourceView(Device, _screenShotHorizBlurPassBuffer);

        var screenShotVertBlurDesc = CreateBufferDescriptionFrom(_screenShotFinalBuffer.Description, OutputFormat, NoMultisampling);
        _screenShotVertBlurPassBuffer = new Texture2D(Device, screenShotVertBlurDesc);
        _screenShotVertBlurPassRenderView = new RenderTargetView(Device, _screenShotVertBlurPassBuffer);
        _screenShotVertBlurPassBufferTexture2DView = new ShaderResourceView(Device, _screenShotVertBlurPassBuffer);

        var screenShotLowResDepthDesc = CreateDepthBufferDescriptionFrom(_screenShotLowResPassBuffer.Description, DepthBufferFormat);
        _screenShotLowResPassDepthBuffer = new Texture2D(Device, screenShotLowResDepthDesc);
        _screenShotLowResPassDepthView = new DepthStencilView(Device, _screenShotLowResPassDepthBuffer);

        var screenShotHorizBlurDepthDesc = CreateDepthBufferDescriptionFrom(_screenShotHorizBlurPassBuffer.Description, DepthBufferFormat);
        _screenShotHorizBlurPassDepthBuffer = new Texture2D(Device, screenShotHorizBlurDepthDesc);
        _screenShotHorizBlurPassDepthView = new DepthStencilView(Device, _screenShotHorizBlurPassDepthBuffer);

        var screenShotVertBlurDepthDesc = CreateDepthBufferDescriptionFrom(_screenShotVertBlurPassBuffer.Description, DepthBufferFormat);
        _screenShotVertBlurPassDepthBuffer = new Texture2D(Device, screenShotVertBlurDepthDesc);
        _screenShotVertBlurPassDepthView = new DepthStencilView(Device, _screenShotVertBlurPassDepthBuffer);

        // The Direct2D target on the screenshot final buffer lets 2D overlays be drawn into
        // captures with the same settings as the on-screen target.
        var screenShotD2DRenderTargetProperties = GetRenderTargetProperties(_screenShotFinalBuffer.Description.Format);
        _screenShotFinalBufferSurface = _screenShotFinalBuffer.QueryInterface<global::SharpDX.DXGI.Surface>();
        D2DScreenShotRenderTarget = new D2DRenderTarget(_d2dFactory, _screenShotFinalBufferSurface, screenShotD2DRenderTargetProperties);
    }

    #region MultisamplingFunctions

    /// <summary>
    /// Returns NoMultisampling unless the MultiSampling setting is on and the best table entry
    /// passes CheckMultiSampling. Both a missing table and a rejected entry fall back to one
    /// sample.
    /// </summary>
    private SampleDescription GetSampleDescription()
    {
        var sampleDescription = NoMultisampling;

        if ((bool)_renderingSettings.MultiSampling)
        {
            sampleDescription = GetBestSampleDescription();

            if (!CheckMultiSampling(sampleDescription))
            {
                sampleDescription = NoMultisampling;
            }
        }
        return sampleDescription;
    }

    /// <summary>
    /// Picks the entry with the highest sample count, then its quality. A null or empty table gives
    /// (1, 0).
    /// </summary>
    private SampleDescription GetBestSampleDescription()
    {
        var sampleDescription = new SampleDescription(1, 0);
        if (_multiSamplingTable == null)
        {
            return sampleDescription;
        }

        if (!_multiSamplingTable.Any())
        {
            return sampleDescription;
        }

        // Best count
        var bestCount = 1;
        // bestCount starts at 1, so the largest key of at least 1 wins. For example, with the
        // table {1 → 0, 2 → 0, 4 → 16}, bestCount ends at 4.
        foreach (var t in _multiSamplingTable)
        {
            var key = t.Key;
            if (key < bestCount)
            {
                continue;
            }

            bestCount = key;
        }

        var bestQuality = 0;
        // Dictionary keys are unique, so this loop just fetches the stored quality for bestCount.
        // With the table above, bestQuality becomes 16 and the result is (4, 16).
        foreach (var t in _multiSamplingTable)
        {
            if (t.Key != bestCount)
            {
                continue;
            }

            var value = t.Value;
            if (value < bestQuality)
            {
                continue;
            }

            bestQuality = value;
        }

        sampleDescription = new SampleDescription(bestCount, bestQuality);

        return sampleDescription;
    }

    #endregion

    /// <summary>
    /// Binds only a depth buffer with no colour target, for passes that write depth alone.
    /// </summary>
    public void SetLowResDepthBufferRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_lowResPassDepthView, (RenderTargetView)null);
    }

    public void SetBackDepthBufferRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_backDepthView, (RenderTargetView)null);
    }

    public void SetScreenShotLowResDepthBufferRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_screenShotLowResPassDepthView, (RenderTargetView)null);
    }

    public void SetOutliningDepthBufferRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_outliningPassDepthView, (RenderTargetView)null);
    }

    public void SetSelectionDepthBufferRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_selectionDepthView, (RenderTargetView)null);
    }

    /// <summary>
    /// Two simultaneous colour targets: the low-res pass colour in slot 0 and the glow mask in slot
    /// 1, sharing one depth buffer.
    /// </summary>
    public void SetLowResBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_lowResPassDepthView, _lowResPassRenderView, _glowMaskRenderView);
    }

    /// <summary>
    /// Screenshot version of the two-target low-res binding.
    /// </summary>
    public void SetScreenShotLowResBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_screenShotLowResPassDepthView, _screenShotLowResPassRenderView, _screenShotGlowMaskRenderView);
    }

    public void SetOutliningBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_outliningPassDepthView, _outliningPassRenderView);
    }

    /// <summary>
    /// Binds the outlining copy pair, so the first outlining texture can be read through slot 7 at
    /// the same time.
    /// </summary>
    public void SetOutliningBuffersCopyRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_outliningPassDepthViewCopy, _outliningPassRenderViewCopy);
    }

    /// <summary>
    /// Colour without depth, for full-screen passes over the outlining texture.
    /// </summary>
    public void SetOutliningBufferRenderPassNoDepthBuffer()
    {
        Context.OutputMerger.SetRenderTargets(null, _outliningPassRenderView);
    }

    public void SetSelectionBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_selectionDepthView, _selectionRenderView);
    }

    /// <summary>
    /// Binds the selection copy pair, so the first selection texture can be read at the same time.
    /// </summary>
    public void SetSelectionBuffersCopyRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_selectionDepthViewCopy, _selectionRenderViewCopy);
    }

    public void SetSelectionBufferRenderPassNoDepthBuffer()
    {
        Context.OutputMerger.SetRenderTargets(null, _selectionRenderView);
    }

    public void SetHorizBlurBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_horizBlurPassDepthView, _horizBlurPassRenderView);
    }

    public void SetScreenShotHorizBlurBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_screenShotHorizBlurPassDepthView, _screenShotHorizBlurPassRenderView);
    }

    public void SetOutliningHorizBlurBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_outliningHorizBlurPassDepthView, _outliningHorizBlurPassRenderView);
    }

    public void SetVertBlurBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_vertBlurPassDepthView, _vertBlurPassRenderView);
    }

    public void SetScreenShotVertBlurBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_screenShotVertBlurPassDepthView, _screenShotVertBlurPassRenderView);
    }

    public void SetOutliningVertBlurBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_outliningVertBlurPassDepthView, _outliningVertBlurPassRenderView);
    }

    /// <summary>
    /// The vertical outlining blur can also run with no depth buffer bound.
    /// </summary>
    public void SetOutliningVertBlurBuffersRenderPassNoDepthBuffer()
    {
        Context.OutputMerger.SetRenderTargets(null, _outliningVertBlurPassRenderView);
    }

    public void SetBackBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_backDepthView, _backRenderView);
    }

    public void SetScreenShotBackBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_screenShotBackDepthView, _screenShotBackRenderView);
    }

    public void SetBackBuffersRenderPassNoDepthBuffer()
    {
        Context.OutputMerger.SetRenderTargets(null, _backRenderView);
    }

    public void SetScreenShotBackBuffersRenderPassNoDepthBuffer()
    {
        Context.OutputMerger.SetRenderTargets(null, _screenShotBackRenderView);
    }

    public void SetFinalBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_finalDepthView, _finalRenderView);
    }

    public void SetScreenShotFinalBuffersRenderPass()
    {
        Context.OutputMerger.SetRenderTargets(_screenShotFinalDepthView, _screenShotFinalRenderView);
    }

    public void SetFinalBufferRenderPassNoDepthBuffer()
    {
        Context.OutputMerger.SetRenderTargets(null, _finalRenderView);
    }

    public void SetScreenShotFinalBufferRenderPassNoDepthBuffer()
    {
        Context.OutputMerger.SetRenderTargets(null, _screenShotFinalRenderView);
    }

    /// <summary>
    /// Draws into the final buffer while testing against the back buffer's depth. This works
    /// because ResizeBuffers gives both the same size and sample count.
    /// </summary>
    public void SetFinalBufferRenderPassWithBackDepthBuffer()
    {
        Context.OutputMerger.SetRenderTargets(_backDepthView, _finalRenderView);
    }

    /// <summary>
    /// Screenshot version; both textures share the screenshot size and the final buffer's sample
    /// count.
    /// </summary>
    public void SetScreenShotFinalBufferRenderPassWithBackDepthBuffer()
    {
        Context.OutputMerger.SetRenderTargets(_screenShotBackDepthView, _screenShotFinalRenderView);
    }

    /// <summary>
    /// Slot 7 gets the low-res colour and slot 8 the glow mask. The shaders must declare their
    /// textures at these register numbers.
    /// </summary>
    public void SetLowResBufferTextureAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _lowResPassBufferTexture2DView);
        Context.PixelShader.SetShaderResource(8, _glowMaskBufferTexture2DView);
    }

    public void SetScreenShotLowResBufferTextureAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _screenShotLowResPassBufferTexture2DView);
        Context.PixelShader.SetShaderResource(8, _screenShotGlowMaskBufferTexture2DView);
    }

    /// <summary>
    /// Outlining and selection results are all bound to slot 7, replacing whatever was there.
    /// </summary>
    public void SetOutliningBufferTextureAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _outliningPassBufferTexture2DView);
    }

    public void SetOutliningBufferTextureCopyAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _outliningPassBufferTexture2DViewCopy);
    }

    public void SetSelectionBufferTextureCopyAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _selectionBufferViewCopy);
    }

    /// <summary>
    /// The horizontal blur result goes in slot 7, with the glow mask again in slot 8.
    /// </summary>
    public void SetHorizBlurBufferTextureAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _horizBlurPassBufferTexture2DView);
        Context.PixelShader.SetShaderResource(8, _glowMaskBufferTexture2DView);
    }

    public void SetScreenShotHorizBlurBufferTextureAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _screenShotHorizBlurPassBufferTexture2DView);
        Context.PixelShader.SetShaderResource(8, _screenShotGlowMaskBufferTexture2DView);
    }

    public void SetOutliningHorizBlurBufferTextureAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _outliningHorizBlurPassBufferTexture2DView);
    }

    public void SetSelectionBufferTextureAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _selectionBufferView);
    }

    /// <summary>
    /// Only slot 7 changes here, so slot 8 keeps whatever was bound last.
    /// </summary>
    public void SetVertBlurBufferTextureAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _vertBlurPassBufferTexture2DView);
    }

    public void SetScreenShotVertBlurBufferTextureAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _screenShotVertBlurPassBufferTexture2DView);
    }

    public void SetOutliningVertBlurBufferTextureAsShaderResource()
    {
        Context.PixelShader.SetShaderResource(7, _outliningVertBlurPassBufferTexture2DView);
    }

    /// <summary>
    /// Averages the back buffer's samples into _resolveTexture and binds the single-sample result
    /// to slot 8, replacing the glow mask view there. The resolve must come first, or the shader
    /// would read an out-of-date copy.
    /// </summary>
    public void SetBackBufferTextureAsShaderResource()
    {
        Context.ResolveSubresource(_backBuffer, 0, _resolveTexture, 0, OutputFormat);
        Context.PixelShader.SetShaderResource(8, _resolveTextureView);
    }

    public void SetScreenShotBackBufferTextureAsShaderResource()
    {
        Context.ResolveSubresource(_screenShotBackBuffer, 0, _screenShotResolveTexture, 0, OutputFormat);
        Context.PixelShader.SetShaderResource(8, _screenShotResolveTextureView);
    }

    /// <summary>
    /// Resolves the final buffer into the swap chain buffer, so the 3D passes and Direct2D drawing
    /// reach the window. It should run after all drawing and before Present.
    /// </summary>
    public void ResolveFinalBuffer()
    {
        Context.ResolveSubresource(_finalBuffer, 0, _swapChainBuffer, 0, OutputFormat);
    }

    /// <summary>
    /// Defaults of depth 1.0 and stencil 0 reset depth to the far end of the range and clear all
    /// stencil bits.
    /// </summary>
    public void ClearLowResDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_lowResPassDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearScreenShotLowResDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_screenShotLowResPassDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearOutliningDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_outliningPassDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearSelectionDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_selectionDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearOutliningDepthStencilViewCopy(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_outliningPassDepthViewCopy, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearSelectionDepthStencilViewCopy(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_selectionDepthViewCopy, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearHorizBlurDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_horizBlurPassDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearScreenShotHorizBlurDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_screenShotHorizBlurPassDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearOutliningHorizBlurDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_outliningHorizBlurPassDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearVertBlurDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_vertBlurPassDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearScreenShotVertBlurDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_screenShotVertBlurPassDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearOutliningVertBlurDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_outliningVertBlurPassDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearBackDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_backDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearScreenShotBackDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_screenShotBackDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearFinalDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_finalDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    public void ClearScreenShotFinalDepthStencilView(float depth = 1.0f, byte stencil = 0)
    {
        Context.ClearDepthStencilView(_screenShotFinalDepthView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, depth, stencil);
    }

    /// <summary>
    /// The colour argument applies only to the low-res target. The glow mask is always cleared to
    /// white.
    /// </summary>
    public void ClearLowResRenderView(Color4 color)
    {
        Context.ClearRenderTargetView(_lowResPassRenderView, color);
        Context.ClearRenderTargetView(_glowMaskRenderView, Color4.White);
    }

    /// <summary>
    /// Screenshot version; its glow mask is also cleared to white whatever colour is passed.
    /// </summary>
    public void ClearScreenShotLowResRenderView(Color4 color)
    {
        Context.ClearRenderTargetView(_screenShotLowResPassRenderView, color);
        Context.ClearRenderTargetView(_screenShotGlowMaskRenderView, Color4.White);
    }

    public void ClearOutliningRenderView(Color4 color)
    {
        Context.ClearRenderTargetView(_outliningPassRenderView, color);
    }

    public void ClearSelectionRenderView(Color4 color)
    {
        Context.ClearRenderTargetView(_selectionRenderView, color);
    }

    public void ClearOutliningRenderViewCopy(Color4 color)
    {
        Context.ClearRenderTargetView(_outliningPassRenderViewCopy, color);
    }

    public void ClearSelectionRenderViewCopy(Color4 color)
    {
        Context.ClearRenderTargetView(_selectionRenderViewCopy, color);
    }

    public void ClearHorizBlurRenderView(Color4 color)
    {
        Context.ClearRenderTargetView(_horizBlurPassRenderView, color);
    }

    public void ClearScreenShotHorizBlurRenderView(Color4 color)
    {
        Context.ClearRenderTargetView(_screenShotHorizBlurPassRenderView, color);
    }

    public void ClearVertBlurRenderView(Color4 color)
    {
        Context.ClearRenderTargetView(_vertBlurPassRenderView, color);
    }

    public void ClearScreenShotVertBlurRenderView(Color4 color)
    {
        Context.ClearRenderTargetView(_screenShotVertBlurPassRenderView, color);
    }

    /// <summary>
    /// Unlike the other colour clears, this one takes a System.Numerics vector and converts it with
    /// an extension to SharpDX Color4.
    /// </summary>
    public void ClearBackRenderView(System.Numerics.Vector4 color)
    {
        Context.ClearRenderTargetView(_backRenderView,color.ToSharpDxColor4());
    }

    public void ClearScreenShotBackRenderView(Color4 color)
    {
        Context.ClearRenderTargetView(_screenShotBackRenderView, color);
    }

    public void ClearScreenShotFinalRenderView(Color4 color)
    {
        Context.ClearRenderTargetView(_screenShotFinalRenderView, color);
    }

    /// <summary>
    /// Copies the on-screen final buffer into a new bitmap that the caller owns and must dispose.
    /// </summary>
    public System.Drawing.Bitmap CaptureFinalBufferScreenToBitmap()
    {
        return CaptureScreenBufferToBitmap(_finalBuffer);
    }

    /// <summary>
    /// Copies the screenshot final buffer, so ResizeScreenShotBuffers must have run and the
    /// screenshot passes must be drawn first.
    /// </summary>
    public System.Drawing.Bitmap CaptureActiveViewportSceneScreenToBitmap()
    {
        return CaptureScreenBufferToBitmap(_screenShotFinalBuffer);
    }

    #region PrivateHelpers

    /// <summary>
    /// One discarded buffer, windowed, marked for render-target output, with the given sample
    /// description and OutputFormat at 60 Hz.
    /// </summary>
    private SwapChainDescription CreateSwapChainDescription(IntPtr windowHandle, int width, int height, SampleDescription sampleDescription)
    {
        return new SwapChainDescription
        {
            BufferCount = 1,
            ModeDescription = new ModeDescription(width, height, RefreshRate, OutputFormat),
            IsWindowed = true,
            OutputHandle = windowHandle,
            SampleDescription = sampleDescription,
            SwapEffect = SwapEffect.Discard,
            Usage = Usage.RenderTargetOutput
        };
    }
    /// <summary>
    /// Default-type Direct2D target with premultiplied alpha at 96 DPI, which makes one Direct2D
    /// unit equal one pixel.
    /// </summary>
    private RenderTargetProperties GetRenderTargetProperties(Format format)
    {
        return new RenderTargetProperties
        {
            Type = RenderTargetType.Default,
            PixelFormat = new PixelFormat(format, global::SharpDX.Direct2D1.AlphaMode.Premultiplied),
            DpiX = 96,
            DpiY = 96,
            Usage = RenderTargetUsage.None,
            MinLevel = global::SharpDX.Direct2D1.FeatureLevel.Level_DEFAULT
        };
    }
    /// <summary>
    /// Copies array size, mips, size, usage and CPU and option flags from a source description. It
    /// replaces the format and samples and always binds as render target plus shader resource. A
    /// source with different bind flags still yields a readable render target.
    /// </summary>
    private Texture2DDescription CreateBufferDescriptionFrom(Texture2DDescription bufferDescription, Format format, SampleDescription sampleDescription)
    {
        return new Texture2DDescription
        {
            Format = format,
            ArraySize = bufferDescription.ArraySize,
            MipLevels = bufferDescription.MipLevels,
            Width = bufferDescription.Width,
            Height = bufferDescription.Height,
            SampleDescription = sampleDescription,
            Usage = bufferDescription.Usage,
            BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
            CpuAccessFlags = bufferDescription.CpuAccessFlags,
            OptionFlags = bufferDescription.OptionFlags
        };
    }

    /// <summary>
    /// Same as the overload above but with an explicit width and height, used for the screenshot
    /// size.
    /// </summary>
    private Texture2DDescription CreateBufferDescriptionFrom(Texture2DDescription bufferDescription, int width, int height, Format format, SampleDescription sampleDescription)
    {
        return new Texture2DDescription
        {
            Format = format,
            ArraySize = bufferDescription.ArraySize,
            MipLevels = bufferDescription.MipLevels,
            Width = width,
            Height = height,
            SampleDescription = sampleDescription,
            Usage = bufferDescription.Usage,
            BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
            CpuAccessFlags = bufferDescription.CpuAccessFlags,
            OptionFlags = bufferDescription.OptionFlags
        };
    }
    /// <summary>
    /// Copies everything, sample description included, from the colour description and binds as
    /// depth-stencil only. Each depth buffer therefore matches its colour target, which binding
    /// requires.
    /// </summary>
    private Texture2DDescription CreateDepthBufferDescriptionFrom(Texture2DDescription bufferDescription, Format depthBufferFormat)
    {
        return new Texture2DDescription
        {
            Format = depthBufferFormat,
            ArraySize = bufferDescription.ArraySize,
            MipLevels = bufferDescription.MipLevels,
            Width = bufferDescription.Width,
            Height = bufferDescription.Height,
            SampleDescription = bufferDescription.SampleDescription,
            Usage = bufferDescription.Usage,
            BindFlags = BindFlags.DepthStencil,
            CpuAccessFlags = bufferDescription.CpuAccessFlags,
            OptionFlags = bufferDescription.OptionFlags
        };
    }

    /// <summary>
    /// Single-sample twin of a colour description in OutputFormat, the kind of destination
    /// ResolveSubresource needs.
    /// </summary>
    private Texture2DDescription CreateResolveTextureDescriptionFrom(Texture2DDescription bufferDescription)
    {
        return new Texture2DDescription
        {
            Format = OutputFormat,
            ArraySize = bufferDescription.ArraySize,
            MipLevels = bufferDescription.MipLevels,
            Width = bufferDescription.Width,
            Height = bufferDescription.Height,
            SampleDescription = new SampleDescription(1, 0),
            Usage = bufferDescription.Usage,
            BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
            CpuAccessFlags = bufferDescription.CpuAccessFlags,
            OptionFlags = bufferDescription.OptionFlags
        };
    }

    /// <summary>
    /// CPU-readable texture with no bindings. The GPU can copy into it and the context can map it
    /// for reading, which CaptureScreenBufferToBitmap relies on.
    /// </summary>
    private Texture2D CreateStagingTexture(Device device, int width, int height)
    {
        var desc = new Texture2DDescription
        {
            Width = width,
            Height = height,
            MipLevels = 1,
            ArraySize = 1,
            Format = Format.B8G8R8A8_UNorm,
            Usage = ResourceUsage.Staging,
            SampleDescription = new SampleDescription(1, 0),
            BindFlags = BindFlags.None,
            CpuAccessFlags = CpuAccessFlags.Read,
            OptionFlags = ResourceOptionFlags.None
        };
        return new Texture2D(device, desc);
    }

    /// <summary>
    /// GPU-only single-sample texture used as the resolve step before copying to staging, since a
    /// staging texture cannot receive a resolve directly.
    /// </summary>
    private Texture2D CreateResolveTexture(Device device, int width, int height)
    {
        var desc = new Texture2DDescription
        {
            Width = width,
            Height = height,
            MipLevels = 1,
            ArraySize = 1,
            Format = Format.B8G8R8A8_UNorm,
            Usage = ResourceUsage.Default,
            SampleDescription = new SampleDescription(1, 0),
            BindFlags = BindFlags.None,
            CpuAccessFlags = CpuAccessFlags.None,
            OptionFlags = ResourceOptionFlags.None
        };
        return new Texture2D(device, desc);
    }

    /// <summary>
    /// Copies a GPU texture into a 32-bit ARGB bitmap. It maps the staging copy, locks the bitmap,
    /// copies row by row and then releases both in nested finally blocks. The staging texture is
    /// disposed here, so only the bitmap leaves.
    /// </summary>
    private System.Drawing.Bitmap CaptureScreenBufferToBitmap(Texture2D screenBuffer)
    {
        var tempTexture = CaptureScreenBufferToTexture(screenBuffer);

        var width = tempTexture.Description.Width;
        var height = tempTexture.Description.Height;
        var bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

        // MapSubresource with Read waits until the GPU has finished writing the staging copy.
        var dataBox = Context.MapSubresource(tempTexture, 0, MapMode.Read, global::SharpDX.Direct3D11.MapFlags.None);
        try
        {
            var bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.WriteOnly, bitmap.PixelFormat);
            try
            {
                var sourcePtr = dataBox.DataPointer;
                var destPtr = bitmapData.Scan0;
                // Rows are copied one at a time because the mapped RowPitch and the bitmap Stride
                // can each exceed width × 4. For example, with a width of 1000, each copy moves
                // 4000 bytes, and the row pitch may be larger.
                for (var y = 0; y < height; y++)
                {
                    // Copy a single line 
                    Utilities.CopyMemory(destPtr, sourcePtr, width * 4);

                    // Advance pointers
                    sourcePtr = IntPtr.Add(sourcePtr, dataBox.RowPitch);
                    destPtr = IntPtr.Add(destPtr, bitmapData.Stride);
                }
            }
            finally
            {
                bitmap.UnlockBits(bitmapData);
            }
        }
        finally
        {
            // Unmap and dispose run even if locking or copying throws, so the staging texture is
            // never left mapped.
            Context.UnmapSubresource(tempTexture, 0);

            tempTexture.Dispose();
        }

        return bitmap;
    }

    /// <summary>
    /// Returns a new staging texture with the buffer's contents, which the caller must dispose. The
    /// copy or resolve choice follows the MultiSampling setting.
    /// </summary>
    private Texture2D CaptureScreenBufferToTexture(Texture2D screenBuffer)
    {
        // Multisampling samples needs to be resolved (averaged) 
        var width = screenBuffer.Description.Width;
        var height = screenBuffer.Description.Height;

        var tempTexture = CreateStagingTexture(Device, width, height);

        // CopyResource needs matching sample counts, so it is used directly only for the
        // single-sample case.
        if (!(bool)_renderingSettings.MultiSampling)
        {
            // sourceTexture doesn't have any multisampling done and CopyResource copies the texture contents
            Context.CopyResource(screenBuffer, tempTexture);
        }
        else
        {
            // We know sourceTexture has multisampling so we need to resolve (average) texture contents with resolveTexture
            using (var resolveTexture = CreateResolveTexture(Device, width, height))
            {
                // The temporary resolve texture is disposed by the using block once its contents
                // are in the staging texture.
                Context.ResolveSubresource(screenBuffer, 0, resolveTexture, 0, OutputFormat);
                // Now resolveTexture doesn't have any multisampling and CopyResource copies the texture contents
                Context.CopyResource(resolveTexture, tempTexture);
            }
        }
        return tempTexture;
    }

    /// <summary>
    /// Reads every pixel with GetPixel into a flat row-major array. It walks columns first, but
    /// index = width × y + x puts pixel (2, 1) of a 3-wide image at position 5.
    /// </summary>
    private System.Drawing.Color[] DumpBitmap(System.Drawing.Bitmap bitmap)
    {
        var width = bitmap.Width;
        var height = bitmap.Height;

        var output = new System.Drawing.Color[width * height];

        for (var x = 0; x < width; x++)
        {
            for (var y = 0; y < height; y++)
            {
                var index = width * y + x;
                var color = bitmap.GetPixel(x, y);
                output[index] = color;
            }
        }
        return output;
    }

    /// <summary>
    /// Releases the screenshot set in the order Direct2D target and surface, then views, then
    /// textures, so wrappers go before the resources they refer to. The fields keep their
    /// references afterwards.
    /// </summary>
    private void DisposeScreenShotResources()
    {
        D2DScreenShotRenderTarget?.Dispose();
        _screenShotFinalBufferSurface?.Dispose();

        _screenShotLowResPassBufferTexture2DView?.Dispose();
        _screenShotGlowMaskBufferTexture2DView?.Dispose();
        _screenShotHorizBlurPassBufferTexture2DView?.Dispose();
        _screenShotVertBlurPassBufferTexture2DView?.Dispose();

        _screenShotLowResPassRenderView?.Dispose();
        _screenShotGlowMaskRenderView?.Dispose();
        _screenShotHorizBlurPassRenderView?.Dispose();
        _screenShotVertBlurPassRenderView?.Dispose();

        _screenShotLowResPassDepthView?.Dispose();
        _screenShotHorizBlurPassDepthView?.Dispose();
        _screenShotVertBlurPassDepthView?.Dispose();

        _screenShotBackBufferTexture2DView?.Dispose();
        _screenShotResolveTextureView?.Dispose();
        _screenShotBackRenderView?.Dispose();
        _screenShotFinalRenderView?.Dispose();
        _screenShotBackDepthView?.Dispose();
        _screenShotFinalDepthView?.Dispose();

        _screenShotLowResPassBuffer?.Dispose();
        _screenShotGlowMaskBuffer?.Dispose();
        _screenShotHorizBlurPassBuffer?.Dispose();
        _screenShotVertBlurPassBuffer?.Dispose();

        _screenShotLowResPassDepthBuffer?.Dispose();
        _screenShotHorizBlurPassDepthBuffer?.Dispose();
        _screenShotVertBlurPassDepthBuffer?.Dispose();

        _screenShotFinalBuffer?.Dispose();
        _screenShotFinalRenderView?.Dispose();
        _screenShotFinalDepthBuffer?.Dispose();
        _screenShotFinalDepthView?.Dispose();
        _screenShotBackBuffer?.Dispose();
        _screenShotBackDepthBuffer?.Dispose();
        _screenShotResolveTexture?.Dispose();
    }

    /// <summary>
    /// Releases the on-screen set, including the swap chain buffer reference that DXGI needs gone
    /// before resizing. The Direct2D target and surface are released first because they wrap the
    /// final buffer.
    /// </summary>
    private void DisposeResources()
    {
        D2DRenderTarget?.Dispose();
        _finalBufferSurface?.Dispose();

        _lowResPassBufferTexture2DView?.Dispose();
        _glowMaskBufferTexture2DView?.Dispose();
        _horizBlurPassBufferTexture2DView?.Dispose();
        _vertBlurPassBufferTexture2DView?.Dispose();

        _lowResPassRenderView?.Dispose();
        _glowMaskRenderView?.Dispose();
        _horizBlurPassRenderView?.Dispose();
        _vertBlurPassRenderView?.Dispose();

        _lowResPassDepthView?.Dispose();
        _horizBlurPassDepthView?.Dispose();
        _vertBlurPassDepthView?.Dispose();

        _backBufferTexture2DView?.Dispose();
        _resolveTextureView?.Dispose();

        _backRenderView?.Dispose();
        _finalRenderView?.Dispose();
        _swapChainRenderView?.Dispose();

        _backDepthView?.Dispose();
        _finalDepthView?.Dispose();
        _swapChainDepthView?.Dispose();

        _outliningPassRenderView?.Dispose();
        _outliningPassDepthView?.Dispose();
        _outliningPassBufferTexture2DView?.Dispose();

        _outliningPassRenderViewCopy?.Dispose();
        _outliningPassDepthViewCopy?.Dispose();
        _outliningPassBufferTexture2DViewCopy?.Dispose();

        _selectionRenderView?.Dispose();
        _selectionDepthBuffer?.Dispose();
        _selectionDepthView?.Dispose();
        _selectionBufferView?.Dispose();

        _selectionRenderViewCopy?.Dispose();
        _selectionDepthViewCopy?.Dispose();
        _selectionBufferViewCopy?.Dispose();

        _outliningHorizBlurPassRenderView?.Dispose();
        _outliningHorizBlurPassDepthView?.Dispose();
        _outliningHorizBlurPassBufferTexture2DView?.Dispose();

        _outliningVertBlurPassRenderView?.Dispose();
        _outliningVertBlurPassDepthView?.Dispose();
        _outliningVertBlurPassBufferTexture2DView?.Dispose();

        _outliningPassBuffer?.Dispose();
        _outliningPassDepthBuffer?.Dispose();

        _outliningPassBufferCopy?.Dispose();
        _outliningPassDepthBufferCopy?.Dispose();

        _selectionRenderBuffer?.Dispose();
        _selectionRenderBufferCopy?.Dispose();
        _selectionDepthBufferCopy?.Dispose();

        _outliningHorizBlurPassBuffer?.Dispose();
        _outliningHorizBlurPassDepthBuffer?.Dispose();

        _outliningVertBlurPassBuffer?.Dispose();
        _outliningVertBlurPassDepthBuffer?.Dispose();

        _lowResPassBuffer?.Dispose();
        _glowMaskBuffer?.Dispose();
        _horizBlurPassBuffer?.Dispose();
        _vertBlurPassBuffer?.Dispose();

        _lowResPassDepthBuffer?.Dispose();
        _horizBlurPassDepthBuffer?.Dispose();
        _vertBlurPassDepthBuffer?.Dispose();

        _backBuffer?.Dispose();
        _finalBuffer?.Dispose();
        _swapChainBuffer?.Dispose();

        _backDepthBuffer?.Dispose();
        _resolveTexture?.Dispose();
        _finalDepthBuffer?.Dispose();
        _swapChainDepthBuffer?.Dispose();
    }

    #endregion

    #region IDisposable Support

    private void ReleaseUnmanagedResources()
    {
    }

    /// <summary>
    /// Only when disposing is true does it release every texture, view, surface and Direct2D target
    /// of both sets, then the swap chain, factories, device and context.
    /// </summary>
    private void Dispose(bool disposing)
    {
        ReleaseUnmanagedResources();

        if (disposing)
        {
            this._swapChainBuffer?.Dispose();
            this._swapChainDepthBuffer?.Dispose();
            this._swapChainRenderView?.Dispose();
            this._swapChainDepthView?.Dispose();
            this._finalBuffer?.Dispose();
            this._finalDepthBuffer?.Dispose();
            this._finalRenderView?.Dispose();
            this._finalDepthView?.Dispose();
            this._screenShotFinalBuffer?.Dispose();
            this._screenShotFinalDepthBuffer?.Dispose();
            this._screenShotFinalRenderView?.Dispose();
            this._screenShotFinalDepthView?.Dispose();
            this._finalBufferSurface?.Dispose();
            this._screenShotFinalBufferSurface?.Dispose();
            this._backBuffer?.Dispose();
            this._backDepthBuffer?.Dispose();
            this._backRenderView?.Dispose();
            this._backDepthView?.Dispose();
            this._backBufferTexture2DView?.Dispose();
            this._screenShotBackBuffer?.Dispose();
            this._screenShotBackDepthBuffer?.Dispose();
            this._screenShotBackRenderView?.Dispose();
            this._screenShotBackDepthView?.Dispose();
            this._screenShotBackBufferTexture2DView?.Dispose();
            this._resolveTexture?.Dispose();
            this._resolveTextureView?.Dispose();
            this._screenShotResolveTexture?.Dispose();
            this._screenShotResolveTextureView?.Dispose();
            this._lowResPassBuffer?.Dispose();
            this._lowResPassRenderView?.Dispose();
            this._lowResPassDepthBuffer?.Dispose();
            this._lowResPassDepthView?.Dispose();
            this._lowResPassBufferTexture2DView?.Dispose();
            this._screenShotLowResPassBuffer?.Dispose();
            this._screenShotLowResPassRenderView?.Dispose();
            this._screenShotLowResPassDepthBuffer?.Dispose();
            this._screenShotLowResPassDepthView?.Dispose();
            this._screenShotLowResPassBufferTexture2DView?.Dispose();
            this._glowMaskBuffer?.Dispose();
            this._glowMaskRenderView?.Dispose();
            this._glowMaskBufferTexture2DView?.Dispose();
            this._screenShotGlowMaskBuffer?.Dispose();
            this._screenShotGlowMaskRenderView?.Dispose();
            this._screenShotGlowMaskBufferTexture2DView?.Dispose();
            this._horizBlurPassBuffer?.Dispose();
            this._horizBlurPassRenderView?.Dispose();
            this._horizBlurPassDepthBuffer?.Dispose();
            this._horizBlurPassDepthView?.Dispose();
            this._horizBlurPassBufferTexture2DView?.Dispose();
            this._screenShotHorizBlurPassBuffer?.Dispose();
            this._screenShotHorizBlurPassRenderView?.Dispose();
            this._screenShotHorizBlurPassDepthBuffer?.Dispose();
            this._screenShotHorizBlurPassDepthView?.Dispose();
            this._screenShotHorizBlurPassBufferTexture2DView?.Dispose();
            this._vertBlurPassBuffer?.Dispose();
            this._vertBlurPassRenderView?.Dispose();
            this._vertBlurPassDepthBuffer?.Dispose();
            this._vertBlurPassDepthView?.Dispose();
            this._vertBlurPassBufferTexture2DView?.Dispose();
            this._screenShotVertBlurPassBuffer?.Dispose();
            this._screenShotVertBlurPassRenderView?.Dispose();
            this._screenShotVertBlurPassDepthBuffer?.Dispose();
            this._screenShotVertBlurPassDepthView?.Dispose();
            this._screenShotVertBlurPassBufferTexture2DView?.Dispose();
            this._outliningPassBuffer?.Dispose();
            this._outliningPassRenderView?.Dispose();
            this._outliningPassDepthBuffer?.Dispose();
            this._outliningPassDepthView?.Dispose();
            this._outliningPassBufferTexture2DView?.Dispose();
            this._outliningPassBufferCopy?.Dispose();
            this._outliningPassRenderViewCopy?.Dispose();
            this._outliningPassDepthBufferCopy?.Dispose();
            this._outliningPassDepthViewCopy?.Dispose();
            this._outliningPassBufferTexture2DViewCopy?.Dispose();
            this._selectionRenderBuffer?.Dispose();
            this._selectionRenderView?.Dispose();
            this._selectionDepthBuffer?.Dispose();
            this._selectionDepthView?.Dispose();
            this._selectionBufferView?.Dispose();
            this._selectionRenderBufferCopy?.Dispose();
            this._selectionRenderViewCopy?.Dispose();
            this._selectionDepthBufferCopy?.Dispose();
            this._selectionDepthViewCopy?.Dispose();
            this._selectionBufferViewCopy?.Dispose();
            this._outliningHorizBlurPassBuffer?.Dispose();
            this._outliningHorizBlurPassRenderView?.Dispose();
            this._outliningHorizBlurPassDepthBuffer?.Dispose();
            this._outliningHorizBlurPassDepthView?.Dispose();
            this._outliningHorizBlurPassBufferTexture2DView?.Dispose();
            this._outliningVertBlurPassBuffer?.Dispose();
            this._outliningVertBlurPassRenderView?.Dispose();
            this._outliningVertBlurPassDepthBuffer?.Dispose();
            this._outliningVertBlurPassDepthView?.Dispose();
            this._outliningVertBlurPassBufferTexture2DView?.Dispose();
            this._swapChain?.Dispose();
            this._d2dFactory?.Dispose();
            this.Device?.Dispose();
            this.Context?.Dispose();
            this.DWFactory?.Dispose();
            this.D2DRenderTarget?.Dispose();
            this.D2DScreenShotRenderTarget?.Dispose();
        }
    }
    /// <summary>
    /// Releases everything through Dispose(true) and suppresses the finalizer, since nothing is
    /// left for it to do.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Calls Dispose(false), which skips the disposing branch, so the finalizer touches none of the
    /// member objects.
    /// </summary>
    ~Dx11()
    {
        Dispose(false);
    }
    #endregion
}
