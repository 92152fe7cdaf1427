/*
 * Compiles or loads a vertex and pixel shader pair for Direct3D 11, builds the matching input
 * layout, constant buffers and sampler states, and binds them to a device context for drawing. A
 * subclass supplies the shader file names through the constructor and its per-vertex element list
 * through GetVertexFormat. Compile must run once on a device before Use, the constant-buffer
 * updates or GetInputLayout return anything useful. Compiled bytecode is cached on disk and reused
 * on later runs unless compilation from source is asked for. The diffuse sampler is rebuilt when a
 * different sampling type is requested, and Dispose releases the Direct3D objects the program
 * created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Renderer.Shaders;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using NLog;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;
using Format = SharpDX.DXGI.Format;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

public abstract class DxShaderProgram : IDisposable
{
    #region Private Structure Fields

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Holds the shader file names and the byte sizes of both constant buffers; set once in the
    /// constructor.
    /// </summary>
    private readonly ShaderDescriptor _descriptor;

    /// <summary>
    /// Kept from Compile so SetNewDiffuseTextureSampler can create a replacement sampler later
    /// without a device argument.
    /// </summary>
    private Device _device;

    private InputLayout _inputLayout;
    private VertexShader _vertexShader;
    private PixelShader _pixelShader;

    /// <summary>
    /// Vertex bytecode stays alive after Compile because GetShaderInputSignature reads the input
    /// signature from it.
    /// </summary>
    private CompilationResult _vertexShaderByteCode;
    private CompilationResult _pixelShaderByteCode;

    private Buffer _vertexShaderConstantBuffer;
    private Buffer _pixelShaderConstantBuffer;

    /// <summary>
    /// Records which sampling type _diffuseTexture2DSampler was built for, so the sampler is
    /// recreated only when a different type is requested.
    /// </summary>
    private SamplingType _diffuseTextureSamplingType;

    private SamplerState _diffuseTexture2DSampler;
    private SamplerState _opacityTexture2DSampler;

    private SamplerState _iesDataTexture2DSampler;

    private SamplerState _voxelGridTexture1DSampler;

    private SamplerState _lightInfluenceListsTexture1DSampler;

    private SamplerState _spotLightSourceDataTexture1DSampler;

    private SamplerState _glowTexture2DSampler;

    private SamplerState _backBufferTexture2DSampler;

    private SamplerState _shadowTextures2DSampler;

    private SamplerState _vsLightSourceColorsTexture1DSampler;
    private SamplerState _psLightSourceColorsTexture1DSampler;

    #endregion

    #region Private Constructed Fields

    private const string VertexShaderEntryPoint = "VS";
    private const string PixelShaderEntryPoint = "PS";

    private const string VertexShaderProfile = "vs_5_0";
    private const string PixelShaderProfile = "ps_5_0";

    /// <summary>
    /// Shaders compiled from source on request also get debug information; both sets skip
    /// optimization and prefer flow control.
    /// </summary>
    private const ShaderFlags ShaderFlagsDev = ShaderFlags.Debug | ShaderFlags.SkipOptimization | ShaderFlags.PreferFlowControl;
    private const ShaderFlags ShaderFlagsRel = ShaderFlags.SkipOptimization | ShaderFlags.PreferFlowControl;

    private const EffectFlags EffectFlags = 0;

    /// <summary>
    /// Anisotropy only takes effect with an anisotropic filter, which none of the three
    /// descriptions below uses; a maximum LOD of float.MaxValue leaves the mip range unclamped at
    /// the top.
    /// </summary>
    private const int SamplerStateMaximumAnisotropy = 4;
    private const float SamplerStateMaximumLod = float.MaxValue;

    /// <summary>
    /// Empty, so no preprocessor defines are passed to the compiler.
    /// </summary>
    private readonly ShaderMacro[] _shaderMacro = Array.Empty<ShaderMacro>();

    /// <summary>
    /// Point sampling with edge clamping, so each texel is read without blending; Compile uses it
    /// for the opacity, spot light, light color, voxel grid, influence list and shadow samplers.
    /// </summary>
    private static readonly SamplerStateDescription NearestClampSsd = new SamplerStateDescription
    {
        Filter = Filter.MinMagMipPoint,
        AddressU = TextureAddressMode.Clamp,
        AddressV = TextureAddressMode.Clamp,
        AddressW = TextureAddressMode.Clamp,
        BorderColor = new Color4(0f, 0f, 0f, 1f),
        ComparisonFunction = Comparison.Never,
        MaximumAnisotropy = SamplerStateMaximumAnisotropy,
        MipLodBias = 0f,
        MinimumLod = 0f,
        MaximumLod = SamplerStateMaximumLod
    };

    /// <summary>
    /// Trilinear filtering with edge clamping, so reads near a border never wrap to the opposite
    /// edge; used for the IES, glow and back buffer samplers.
    /// </summary>
    private static readonly SamplerStateDescription LinearClampSsd = new SamplerStateDescription
    {
        Filter = Filter.MinMagMipLinear,
        AddressU = TextureAddressMode.Clamp,
        AddressV = TextureAddressMode.Clamp,
        AddressW = TextureAddressMode.Clamp,
        BorderColor = new Color4(0f, 0f, 0f, 1f),
        ComparisonFunction = Comparison.Never,
        MaximumAnisotropy = SamplerStateMaximumAnisotropy,
        MipLodBias = 0f,
        MinimumLod = 0f,
        MaximumLod = SamplerStateMaximumLod
    };

    /// <summary>
    /// Trilinear filtering with wrapping, the default for the diffuse sampler, so texture
    /// coordinates outside 0..1 tile the texture.
    /// </summary>
    private static readonly SamplerStateDescription LinearWrapSsd = new SamplerStateDescription
    {
        Filter = Filter.MinMagMipLinear,
        AddressU = TextureAddressMode.Wrap,
        AddressV = TextureAddressMode.Wrap,
        AddressW = TextureAddressMode.Wrap,
        BorderColor = new Color4(0f, 0f, 0f, 1f),
        ComparisonFunction = Comparison.Never,
        MaximumAnisotropy = SamplerStateMaximumAnisotropy,
        MipLodBias = 0f,
        MinimumLod = 0f,
        MaximumLod = SamplerStateMaximumLod
    };

    #endregion

    #region Protected Constructors

    /// <summary>
    /// Both constant buffer sizes come from the marshalled size of ShaderData; Direct3D 11 requires
    /// a constant buffer size to be a multiple of 16 bytes, so that struct must keep such a size or
    /// buffer creation in Compile fails.
    /// </summary>
    protected DxShaderProgram(string vertexShaderFileName, string pixelShaderFileName)
    {
        _descriptor = new ShaderDescriptor(vertexShaderFileName, pixelShaderFileName,
            Marshal.SizeOf<ShaderData>(), Marshal.SizeOf<ShaderData>());
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Null until Compile has built the layout. Use does not bind it, so the caller sets it on the
    /// input assembler itself.
    /// </summary>
    public InputLayout GetInputLayout()
    {
        return _inputLayout;
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Subclasses list the per-vertex elements in the order they sit in the vertex buffer; that
    /// order fixes each element's byte offset in CreateInputElements.
    /// </summary>
    protected virtual List<VertexFormatItem> GetVertexFormat()
    {
        return null;
    }

    /// <summary>
    /// Each stage loads its bytecode from the shader cache folder when a cached file exists and
    /// fromFile is false; otherwise it compiles the source from the engine's Shaders folder,
    /// resolving includes through IncludeFx, and writes the result to the cache only when fromFile
    /// is false, so debug builds made from source never replace cached bytecode. Exceptions and
    /// missing bytecode are logged and return false.
    /// </summary>
    public bool Compile(Device device, bool fromFile = false)
    {
        if (_descriptor == null)
        {
            Logger.Error("Shader descriptor is NULL!");
            return false;
        }

        _device = device;

        // Disposed when Compile returns; it serves include lookups for both stages.
        using var includeFX = new IncludeFx();

        try
        {
            string shaderFileFullName = Path.Combine(LCFileManager.ShaderCacheFolder, _descriptor.VertexShaderFileName);

            if (fromFile || !File.Exists(shaderFileFullName))
            {
                string mountedVertexShaderFileName =
                    "../../../../Source/AlbeDor.Engine3D/Shaders/" + _descriptor.VertexShaderFileName;

                if (!File.Exists(mountedVertexShaderFileName))
                    return true;

                string shaderAllText = File.ReadAllText(mountedVertexShaderFileName);

                _vertexShaderByteCode = ShaderBytecode.Compile(shaderAllText,
                    VertexShaderEntryPoint, VertexShaderProfile,
                    fromFile ? ShaderFlagsDev : ShaderFlagsRel, EffectFlags, _shaderMacro, includeFX);

                // Only bytecode built with the release flags is cached; the next run with fromFile
                // false loads this file instead of compiling.
                if (!fromFile)
                    File.WriteAllBytes(shaderFileFullName, _vertexShaderByteCode);
            }
            else
            {
                using var vertexShaderByteCode = new ShaderBytecode(File.ReadAllBytes(shaderFileFullName));
                // Wraps the cached bytes as a successful result with an empty message, so the code
                // below treats loaded and freshly compiled bytecode alike.
                _vertexShaderByteCode = new CompilationResult(vertexShaderByteCode, new Result(0), "");
            }
        }
        catch (Exception e)
        {
            Logger.Error("Vertex shader compiler exception! FileName: " + _descriptor.VertexShaderFileName +
                         " Exception details: " + e.Message);

            return false;
        }

        // Catches a compilation that returned without bytecode instead of throwing; the compiler
        // message is logged with the file name.
        if (_vertexShaderByteCode.Bytecode == null)
        {
            Logger.Error("Vertex shader byte code is NULL! FileName: " + _descriptor.VertexShaderFileName +
                         " Details: " + _vertexShaderByteCode.Message);
            return false;
        }

        _vertexShader = new VertexShader(device, _vertexShaderByteCode);

        // A null pixel shader file name leaves the pixel stage out; Use then leaves whatever pixel
        // shader is already bound on the context.
        if (_descriptor.PixelShaderFileName != null)
        {
            try
            {
                string shaderFileFullName =
                    Path.Combine(LCFileManager.ShaderCacheFolder, _descriptor.PixelShaderFileName);

                if (fromFile || !File.Exists(shaderFileFullName))
                {
                    string mountedPixelShaderFileName =
                        "../../../../Source/AlbeDor.Engine3D/Shaders/" + _descriptor.PixelShaderFileName;

                    if (!File.Exists(mountedPixelShaderFileName))
                        return true;

                    string shaderAllText = File.ReadAllText(mountedPixelShaderFileName);

                    _pixelShaderByteCode = ShaderBytecode.Compile(shaderAllText,
                        PixelShaderEntryPoint, PixelShaderProfile,
                        fromFile ? ShaderFlagsDev : ShaderFlagsRel, EffectFlags, _shaderMacro, includeFX);

                    if (!fromFile)
                        File.WriteAllBytes(shaderFileFullName, _pixelShaderByteCode);
                }
                else
                {
                    using var pixelShaderByteCode = new ShaderBytecode(File.ReadAllBytes(shaderFileFullName));
                    _pixelShaderByteCode = new CompilationResult(pixelShaderByteCode, new Result(0), "");
                }
            }
            catch (Exception e)
            {
                Logger.Error("Pixel shader compiler exception! FileName: " + _descriptor.PixelShaderFileName +
                             " Exception details: " + e.Message);

                return false;
            }

            if (_pixelShaderByteCode.Bytecode == null)
            {
                Logger.Error("Pixel shader byte code is NULL! FileName: " + _descriptor.PixelShaderFileName +
                             " Error: " + _pixelShaderByteCode.Message);
                return false;
            }

            _pixelShader = new PixelShader(device, _pixelShaderByteCode);
        }

        // The layout is checked against the vertex shader's input signature, so this step needs
        // the vertex bytecode from above; the signature is disposed once the layout exists.
        using var signature = GetShaderInputSignature();

        // The concrete class's GetVertexFormat decides the per-vertex part of the layout.
        var inputElements = CreateInputElements(GetVertexFormat());

        _inputLayout = new InputLayout(device, signature, inputElements);

        // Default usage with no CPU access, which is why the update methods write with
        // UpdateSubresource rather than mapping.
        _vertexShaderConstantBuffer = DefaultBuffer(device, _descriptor.VertexShaderConstantBufferSize);
        _pixelShaderConstantBuffer = DefaultBuffer(device, _descriptor.PixelShaderConstantBufferSize);

        // Starts the diffuse sampler as linear wrap and records that, so a first Use with Linear
        // keeps this sampler and only another type triggers a rebuild.
        _diffuseTextureSamplingType = SamplingType.Linear;
        _diffuseTexture2DSampler = new SamplerState(device, LinearWrapSsd);

        _opacityTexture2DSampler = new SamplerState(device, NearestClampSsd);

        _spotLightSourceDataTexture1DSampler = new SamplerState(device, NearestClampSsd);

        _iesDataTexture2DSampler = new SamplerState(device, LinearClampSsd);

        _vsLightSourceColorsTexture1DSampler = new SamplerState(device, NearestClampSsd);
        _psLightSourceColorsTexture1DSampler = new SamplerState(device, NearestClampSsd);

        _voxelGridTexture1DSampler = new SamplerState(device, NearestClampSsd);

        _lightInfluenceListsTexture1DSampler = new SamplerState(device, NearestClampSsd);

        _glowTexture2DSampler = new SamplerState(device, LinearClampSsd);

        _backBufferTexture2DSampler = new SamplerState(device, LinearClampSsd);

        _shadowTextures2DSampler = new SamplerState(device, NearestClampSsd);

        return true;
    }

    /// <summary>
    /// Rebuilds the diffuse sampler only when the requested type differs from the recorded one,
    /// then binds it to the given pixel-shader sampler slot. Example: after Compile the type is
    /// Linear; a call with Nearest disposes the linear-wrap sampler, creates a nearest-clamp one
    /// and records Nearest, and a later call with Nearest only rebinds it.
    /// </summary>
    public void SetPixelShaderDiffuseTextureSampler(int slotNumber, DeviceContext deviceContext,
        SamplingType diffuseTextureSamplingType)
    {
        if (_diffuseTextureSamplingType != diffuseTextureSamplingType)
        {
            _diffuseTextureSamplingType = diffuseTextureSamplingType;
            SetNewDiffuseTextureSampler(diffuseTextureSamplingType);
        }

        deviceContext.PixelShader.SetSampler(slotNumber, _diffuseTexture2DSampler);
    }

    /// <summary>
    /// Binds both shaders, each stage's constant buffer at slot 0 and every sampler; each slot
    /// number is the sampler register the stage reads. The light color, voxel grid and spot light
    /// samplers go to the vertex stage as well. The input layout, vertex buffers and topology are
    /// left to the caller.
    /// </summary>
    public void Use(DeviceContext deviceContext, SamplingType diffuseTextureSamplingType)
    {
        deviceContext.VertexShader.Set(_vertexShader);

        if (_pixelShader != null)
            deviceContext.PixelShader.Set(_pixelShader);

        deviceContext.VertexShader.SetConstantBuffer(0, _vertexShaderConstantBuffer);

        deviceContext.VertexShader.SetSampler(0, _vsLightSourceColorsTexture1DSampler);

        deviceContext.VertexShader.SetSampler(1, _voxelGridTexture1DSampler);

        deviceContext.VertexShader.SetSampler(2, _spotLightSourceDataTexture1DSampler);

        deviceContext.PixelShader.SetConstantBuffer(0, _pixelShaderConstantBuffer);

        // Slot 0 of the pixel stage holds the diffuse sampler, rebuilt first if the requested
        // sampling type changed.
        SetPixelShaderDiffuseTextureSampler(0, deviceContext, diffuseTextureSamplingType);

        deviceContext.PixelShader.SetSampler(1, _opacityTexture2DSampler);
        deviceContext.PixelShader.SetSampler(2, _spotLightSourceDataTexture1DSampler);
        deviceContext.PixelShader.SetSampler(3, _iesDataTexture2DSampler);
        deviceContext.PixelShader.SetSampler(4, _psLightSourceColorsTexture1DSampler);
        deviceContext.PixelShader.SetSampler(5, _voxelGridTexture1DSampler);

        deviceContext.PixelShader.SetSampler(6, _lightInfluenceListsTexture1DSampler);

        deviceContext.PixelShader.SetSampler(7, _glowTexture2DSampler);
        deviceContext.PixelShader.SetSampler(8, _backBufferTexture2DSampler);
        deviceContext.PixelShader.SetSampler(9, _shadowTextures2DSampler);
    }

    /// <summary>
    /// Reads from the vertex bytecode, so it is valid only after Compile has produced it; Compile
    /// disposes the signature it requests right after creating the layout.
    /// </summary>
    public ShaderSignature GetShaderInputSignature()
    {
        return ShaderSignature.GetInputSignature(_vertexShaderByteCode);
    }

    /// <summary>
    /// Copies the whole struct into the vertex-stage constant buffer; that buffer was sized from
    /// ShaderData, so T is expected to have the same layout.
    /// </summary>
    public void UpdateVertexShaderConstantBuffer<T>(DeviceContext deviceContext, ref T data) where T : struct
    {
        deviceContext.UpdateSubresource(ref data, _vertexShaderConstantBuffer);
    }

    /// <summary>
    /// Same as the vertex update, but writes the pixel-stage constant buffer.
    /// </summary>
    public void UpdatePixelShaderConstantBuffer<T>(DeviceContext deviceContext, ref T data) where T : struct
    {
        deviceContext.UpdateSubresource(ref data, _pixelShaderConstantBuffer);
    }

    #endregion

    #region Private Static Methods

    /// <summary>
    /// Per-vertex elements go in slot 0 at offsets summed from each element's size, followed by a
    /// fixed set of per-instance elements in slot 1. Example for Position then TextureCoordinate:
    /// POSITION at offset 0 takes 16 bytes, TEXCOORD at 16 takes 8, giving a 24-byte vertex. An
    /// unknown format item throws ArgumentOutOfRangeException.
    /// </summary>
    private static InputElement[] CreateInputElements(List<VertexFormatItem> vertexFormat)
    {
        var inputElements = new List<InputElement>();

        int vertexDataOffset = 0;

        foreach (var vertexFormatItem in vertexFormat)
        {
            InputElement inputElement;

            switch (vertexFormatItem)
            {
                case VertexFormatItem.Position:
                {
                    inputElement = new InputElement("POSITION", 0, Format.R32G32B32A32_Float,
                        vertexDataOffset, 0, InputClassification.PerVertexData, 0);

                    vertexDataOffset += (short)Marshal.SizeOf<SharpDX.Vector4>();
                    break;
                }
                case VertexFormatItem.Color:
                {
                    inputElement = new InputElement("COLOR", 0, Format.R32G32B32A32_Float,
                        vertexDataOffset, 0, InputClassification.PerVertexData, 0);

                    vertexDataOffset += (short)Marshal.SizeOf<SharpDX.Vector4>();
                    break;
                }
                case VertexFormatItem.Normal:
                {
                    inputElement = new InputElement("NORMAL", 0, Format.R32G32B32A32_Float,
                        vertexDataOffset, 0, InputClassification.PerVertexData, 0);

                    vertexDataOffset += (short)Marshal.SizeOf<SharpDX.Vector4>();
                    break;
                }
                case VertexFormatItem.TextureCoordinate:
                {
                    inputElement = new InputElement("TEXCOORD", 0, Format.R32G32_Float,
                        vertexDataOffset, 0, InputClassification.PerVertexData, 0);

                    vertexDataOffset += (short)Marshal.SizeOf<SharpDX.Vector2>();
                    break;
                }
                case VertexFormatItem.Tangent:
                {
                    inputElement = new InputElement("TANGENT", 0, Format.R32G32B32A32_Float,
                        vertexDataOffset, 0, InputClassification.PerVertexData, 0);

                    vertexDataOffset += (short)Marshal.SizeOf<SharpDX.Vector4>();
                    break;
                }
                case VertexFormatItem.Bitangent:
                {
                    inputElement = new InputElement("BITANGENT", 0, Format.R32G32B32A32_Float,
                        vertexDataOffset, 0, InputClassification.PerVertexData, 0);

                    vertexDataOffset += (short)Marshal.SizeOf<SharpDX.Vector4>();
                    break;
                }
                // A single float per vertex, so the offset advances by 4 bytes.
                case VertexFormatItem.ColorIndex:
                {
                    inputElement = new InputElement("COLOR_INDEX", 0, Format.R32_Float,
                        vertexDataOffset, 0, InputClassification.PerVertexData, 0);

                    vertexDataOffset += (short)Marshal.SizeOf<float>();
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }

            inputElements.Add(inputElement);
        }

        // Per instance data
        {
            // Slot 1 advances once per instance, and AppendAligned places each element right after
            // the previous one in that slot. The four WORLD rows form a 4x4 matrix at offsets 0,
            // 16, 32 and 48, WORLD_ORIENTATION follows at 64, and the eight single floats run from
            // 80 to 108, giving 112 bytes per instance for the instance buffer.
            inputElements.Add(new InputElement("WORLD", 0, Format.R32G32B32A32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("WORLD", 1, Format.R32G32B32A32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("WORLD", 2, Format.R32G32B32A32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("WORLD", 3, Format.R32G32B32A32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("WORLD_ORIENTATION", 0, Format.R32G32B32A32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("INSTANCE_INDEX", 0, Format.R32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("LIGHT_SOURCE_COLOR_INDEX", 0, Format.R32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("SELECTION_INDEX", 0, Format.R32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("VISIBLE", 0, Format.R32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("ILLUMINABLE", 0, Format.R32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("SELECTED", 0, Format.R32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("HIGHLIGHTED", 0, Format.R32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));

            inputElements.Add(new InputElement("TRANSPARENT", 0, Format.R32_Float,
                InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        }

        return inputElements.ToArray();
    }

    /// <summary>
    /// Creates a GPU-only constant buffer of the given byte size, filled later through
    /// UpdateSubresource.
    /// </summary>
    private static Buffer DefaultBuffer(Device device, int size)
    {
        return new Buffer(device, size, ResourceUsage.Default,
            BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Disposes the current diffuse sampler and creates one for the requested type on the device
    /// stored by Compile; Nearest gets point clamp, while Linear and any other value get linear
    /// wrap.
    /// </summary>
    private void SetNewDiffuseTextureSampler(SamplingType diffuseTextureSamplingType)
    {
        _diffuseTexture2DSampler?.Dispose();
        _diffuseTexture2DSampler = null;

        var diffuseTexture2DSamplerDescription = diffuseTextureSamplingType switch
        {
            SamplingType.Linear => LinearWrapSsd,
            SamplingType.Nearest => NearestClampSsd,
            _ => LinearWrapSsd
        };

        _diffuseTexture2DSampler = new SamplerState(_device, diffuseTexture2DSamplerDescription);
    }

    /// <summary>
    /// The null-conditional calls let this run on a program that was never compiled or stopped
    /// partway through Compile.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The device passed to Compile belongs to the caller, so only the reference to it is
            // dropped here; it may be shared by other programs.
            _device = null;

            _inputLayout?.Dispose();
            _vertexShader?.Dispose();
            _pixelShader?.Dispose();

            _vertexShaderByteCode?.Dispose();
            _pixelShaderByteCode?.Dispose();

            _vertexShaderConstantBuffer?.Dispose();
            _pixelShaderConstantBuffer?.Dispose();

            _diffuseTexture2DSampler?.Dispose();
            _opacityTexture2DSampler?.Dispose();

            _iesDataTexture2DSampler?.Dispose();

            _voxelGridTexture1DSampler?.Dispose();

            _lightInfluenceListsTexture1DSampler?.Dispose();

            _spotLightSourceDataTexture1DSampler?.Dispose();

            _glowTexture2DSampler?.Dispose();

            _backBufferTexture2DSampler?.Dispose();

            _shadowTextures2DSampler?.Dispose();

            _vsLightSourceColorsTexture1DSampler?.Dispose();
            _psLightSourceColorsTexture1DSampler?.Dispose();
        }
    }

    #endregion

    #region IDisposable Interface Implementation

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
