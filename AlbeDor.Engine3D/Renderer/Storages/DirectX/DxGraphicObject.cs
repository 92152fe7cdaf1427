/*
 * Holds the Direct3D 11 resources for one drawable: vertex, index and per-instance buffers, input
 * layout, render state, diffuse texture view, and material values copied from
 * IntermediateDrawingData. The constructor builds all of these. Update rebuilds topology, layout
 * and the vertex and index buffers only when DirtyGeometry is set, and the texture only when
 * DirtyTexture is set, while material values and depth bias refresh on every call.
 * UpdateInstanceBuffer replaces the per-instance buffer on its own. Dispose releases the owned
 * buffers, layout, render state and texture view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Renderer.Core.DirectX;
using AlbeDor.Engine3D.Renderer.Helpers.DirectX;
using AlbeDor.Mathematics;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using CullMode = SharpDX.Direct3D11.CullMode;
using Device = SharpDX.Direct3D11.Device;
using FillMode = SharpDX.Direct3D11.FillMode;
using ShaderProgram = AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX.DxShaderProgram;

namespace AlbeDor.Engine3D.Renderer.Storages.DirectX;

public class DxGraphicObject : IDisposable
{
    private Buffer _vertexBuffer;
    private Buffer _instanceBuffer;
    /// <summary>
    /// Byte stride of one vertex, computed by CreateInputElements; for example, Position, Normal
    /// and TextureCoordinate give 16 + 16 + 8 = 40.
    /// </summary>
    private int _vertexSize;

    public string Name { get; }

    public DxRenderState RenderState { get; }

    public ShaderId ShaderId { get; }

    public Vector4 Ambient { get; private set; }

    public Vector4 Diffuse { get; private set; }

    public Vector4 Specular { get; private set; }

    public float Shiness { get; private set; }

    public Vector4 KeyColor { get; private set; }

    public SamplingType DiffuseTextureSamplingType { get; private set; }

    /// <summary>
    /// 布局
    /// </summary>
    public InputLayout InputLayout { get; private set; }

    /// <summary>
    /// 填充模式
    /// </summary>
    public FillMode FillMode { get; }

    /// <summary>
    /// 剔除模式
    /// </summary>
    public CullMode CullMode { get; }

    public bool IsFrontCounterClockwise { get; }

    /// <summary>
    /// 拓扑
    /// </summary>
    public PrimitiveTopology PrimitiveTopology { get; private set; }

    public VertexBufferBinding VertexBufferBinding { get; private set; }

    public VertexBufferBinding InstanceBufferBinding { get; private set; }

    /// <summary>
    /// 索引
    /// </summary>
    public Buffer IndexBuffer { get; private set; }

    /// <summary>
    /// 纹理
    /// </summary>
    public ShaderResourceView DiffuseTexture2DView { get; private set; }

    /// <summary>
    /// 总点数
    /// </summary>
    public int IndexCountPerInstance { get; private set; }

    /// <summary>
    /// 总实例数
    /// </summary>
    public int InstanceCount { get; private set; }

    /// <summary>
    /// 深度偏移值。
    /// </summary>
    public int DepthBias { get; private set; }

    public DxGraphicObject(
        string name,
        Device device,
        IntermediateDrawingData drawingData,
        ShaderProgram shaderProgram)
    {
        Name = name;
        ShaderId = drawingData.ShaderId;
        // Gizmo and Voxel shaders get their own render states, and every other shader id uses the
        // transparent state. The state is chosen only here, because Update never replaces it.
        RenderState = ShaderId switch
        {
            ShaderId.Gizmo => DxRenderState.Gizmo(device),
            ShaderId.Voxel => DxRenderState.Voxel(device),
            _ => DxRenderState.Transparent(device)
        };
        DepthBias = drawingData.DepthBias;
        Ambient = drawingData.Material.Ambient;
        Diffuse = drawingData.Material.Diffuse;
        Specular = drawingData.Material.Specular;
        Shiness = drawingData.Material.Shiness;
        KeyColor = drawingData.Material.KeyColor;
        DiffuseTextureSamplingType = drawingData.Material.DiffuseTextureSamplingType;
        FillMode = drawingData.FillMode;
        CullMode = drawingData.CullMode;
        IsFrontCounterClockwise = drawingData.IsFrontCounterClockwise;

        // The shader's input signature is used to build the layout and is disposed when the
        // constructor ends.
        using var inputSignature = shaderProgram.GetShaderInputSignature();
        // This call must come before the vertex buffer binding below, because it sets _vertexSize,
        // the stride that binding uses.
        var inputElements = CreateInputElements(drawingData.VertexFormat);
        InputLayout = new InputLayout(device, inputSignature, inputElements);

        PrimitiveTopology = PrimitiveTypeToTopology(drawingData.PrimitiveType);

        _vertexBuffer = Buffer.Create(
            device,
            BindFlags.VertexBuffer,
            drawingData.VertexBuffer);
        VertexBufferBinding = new VertexBufferBinding(_vertexBuffer, _vertexSize, 0);

        // The index buffer is created directly from the index array, and its element count becomes
        // the per-instance index count.
        IndexBuffer = Buffer.Create(
            device,
            BindFlags.IndexBuffer,
            drawingData.IndexBuffer);
        IndexCountPerInstance = drawingData.IndexBuffer.Length;

        // Set to null when the texture path does not name an existing file.
        DiffuseTexture2DView = CreateDiffuseTexture2DView(device, drawingData.Material.DiffuseTexture, drawingData.UseMipMapping);
    }

    public void Update(
        Device device,
        IntermediateDrawingData drawingData,
        ShaderProgram shaderProgram)
    {
        // Without DirtyGeometry the existing topology, layout and GPU buffers are kept, even if
        // the arrays in drawingData have changed.
        if (drawingData.DirtyGeometry)
        {
            PrimitiveTopology = PrimitiveTypeToTopology(drawingData.PrimitiveType);

            InputLayout?.Dispose();
            InputLayout = null;
            using var inputSignature = shaderProgram.GetShaderInputSignature();
            // Recreating the layout also recomputes _vertexSize, and the new vertex binding below
            // depends on that value.
            var inputElements = CreateInputElements(drawingData.VertexFormat);
            InputLayout = new InputLayout(device, inputSignature, inputElements);

            VertexBufferBinding.Buffer?.Dispose();
            _vertexBuffer?.Dispose();
            _vertexBuffer = null;
            _vertexBuffer = Buffer.Create(
                device,
                BindFlags.VertexBuffer,
                drawingData.VertexBuffer);
            VertexBufferBinding = new VertexBufferBinding(_vertexBuffer, _vertexSize, 0);

            IndexBuffer?.Dispose();
            IndexBuffer = Buffer.Create(
                device,
                BindFlags.IndexBuffer,
                drawingData.IndexBuffer);
            IndexCountPerInstance = drawingData.IndexBuffer.Length;
        }

        // Material colours, shininess, key colour and sampling type are copied on every call,
        // whether or not anything is marked dirty.
        Ambient = drawingData.Material.Ambient;
        Diffuse = drawingData.Material.Diffuse;
        Specular = drawingData.Material.Specular;
        Shiness = drawingData.Material.Shiness;
        KeyColor = drawingData.Material.KeyColor;
        DiffuseTextureSamplingType = drawingData.Material.DiffuseTextureSamplingType;

        DepthBias = drawingData.DepthBias;

        // The old view's underlying texture resource is disposed along with the view itself, and a
        // new view is then loaded from the path. The new view is null if the file no longer
        // exists.
        if (drawingData.Material.DirtyTexture)
        {
            DiffuseTexture2DView?.Resource?.Dispose();
            DiffuseTexture2DView?.Dispose();
            DiffuseTexture2DView = null;
            DiffuseTexture2DView = CreateDiffuseTexture2DView(device, drawingData.Material.DiffuseTexture, drawingData.UseMipMapping);
        }
    }

    public void UpdateInstanceBuffer(Device device, ShaderInstanceData[] instanceData)
    {
        // The count is set before the empty check, so an empty array leaves InstanceCount at 0.
        InstanceCount = instanceData.Length;

        InstanceBufferBinding.Buffer?.Dispose();
        _instanceBuffer?.Dispose();
        _instanceBuffer = null;

        // With no instances the method returns without creating a buffer or a new binding, so
        // InstanceBufferBinding keeps its previous value.
        if (InstanceCount <= 0)
        {
            return;
        }

        _instanceBuffer = Buffer.Create(
            device,
            BindFlags.VertexBuffer,
            instanceData);
        // The stride is the marshalled size of ShaderInstanceData, which has to cover the
        // per-instance elements appended in CreateInputElements, in the same order.
        InstanceBufferBinding = new VertexBufferBinding(_instanceBuffer, Marshal.SizeOf(typeof(ShaderInstanceData)), 0);
    }

    /// <summary>
    /// Returns null when the path does not name an existing file. Otherwise it loads the image
    /// through Converters, with mip levels if useMipMapping is set, and returns a view over it. The
    /// texture object created here is disposed when the method returns.
    /// </summary>
    private static ShaderResourceView CreateDiffuseTexture2DView(
        Device device,
        string diffuseTexturePath,
        bool useMipMapping)
    {
        if (!File.Exists(diffuseTexturePath))
        {
            return null;
        }

        using var fileStream = File.OpenRead(diffuseTexturePath);
        using var diffuseTexture2D = Converters.CreateTex2DFromBitmapImageData(device, fileStream, useMipMapping);
        return new ShaderResourceView(device, diffuseTexture2D);
    }

    /// <summary>
    /// Builds the per-vertex elements in slot 0, in the order given, each at the running byte
    /// offset. It resets _vertexSize and accumulates it as the stride. For example, Position, Color
    /// and ColorIndex give offsets 0, 16 and 32 and a stride of 36. An unknown item throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private InputElement[] CreateInputElements(List<VertexFormatItem> vertexFormat)
    {
        var inputElements = new List<InputElement>();
        _vertexSize = 0;

        foreach (var item in vertexFormat)
        {
            InputElement inputElement;
            switch (item)
            {
                case VertexFormatItem.Position:
                    inputElement = new InputElement("POSITION", 0, Format.R32G32B32A32_Float, _vertexSize, 0);
                    _vertexSize += 4 * sizeof(float); // 16字节
                    break;
                case VertexFormatItem.Color:
                    inputElement = new InputElement("COLOR", 0, Format.R32G32B32A32_Float, _vertexSize, 0);
                    _vertexSize += 4 * sizeof(float); // 16字节
                    break;
                case VertexFormatItem.Normal:
                    inputElement = new InputElement("NORMAL", 0, Format.R32G32B32A32_Float, _vertexSize, 0);
                    _vertexSize += 4 * sizeof(float); // 16字节
                    break;
                case VertexFormatItem.TextureCoordinate:
                    inputElement = new InputElement("TEXCOORD", 0, Format.R32G32_Float, _vertexSize, 0);
                    _vertexSize += 2 * sizeof(float); // 8字节
                    break;
                case VertexFormatItem.Tangent:
                    inputElement = new InputElement("TANGENT", 0, Format.R32G32B32A32_Float, _vertexSize, 0);
                    _vertexSize += 4 * sizeof(float); // 16字节
                    break;
                case VertexFormatItem.Bitangent:
                    inputElement = new InputElement("BITANGENT", 0, Format.R32G32B32A32_Float, _vertexSize, 0);
                    _vertexSize += 4 * sizeof(float); // 16字节
                    break;
                case VertexFormatItem.ColorIndex:
                    inputElement = new InputElement("COLOR_INDEX", 0, Format.R32_UInt, _vertexSize, 0);
                    _vertexSize += sizeof(int); // 4字节
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            inputElements.Add(inputElement);
        }

        // Per-instance elements follow in slot 1, stepping once per instance and packed with
        // AppendAligned: four WORLD rows, one WORLD_ORIENTATION vector and eight uint values, 64 +
        // 16 + 32 = 112 bytes in all.
        inputElements.Add(new InputElement("WORLD", 0, Format.R32G32B32A32_Float, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("WORLD", 1, Format.R32G32B32A32_Float, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("WORLD", 2, Format.R32G32B32A32_Float, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("WORLD", 3, Format.R32G32B32A32_Float, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("WORLD_ORIENTATION", 0, Format.R32G32B32A32_Float, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("INSTANCE_INDEX", 0, Format.R32_UInt, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("LIGHT_SOURCE_COLOR_INDEX", 0, Format.R32_UInt, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("SELECTION_INDEX", 0, Format.R32_UInt, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("VISIBLE", 0, Format.R32_UInt, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("ILLUMINABLE", 0, Format.R32_UInt, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("SELECTED", 0, Format.R32_UInt, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("HIGHLIGHTED", 0, Format.R32_UInt, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        inputElements.Add(new InputElement("TRANSPARENT", 0, Format.R32_UInt, InputElement.AppendAligned, 1, InputClassification.PerInstanceData, 1));
        return inputElements.ToArray();
    }

    /// <summary>
    /// Any PrimitiveTypes value other than the four listed maps to Undefined instead of throwing.
    /// </summary>
    private PrimitiveTopology PrimitiveTypeToTopology(PrimitiveTypes primitiveType)
    {
        return primitiveType switch
        {
            PrimitiveTypes.PointList => PrimitiveTopology.PointList,
            PrimitiveTypes.LineList => PrimitiveTopology.LineList,
            PrimitiveTypes.TriangleList => PrimitiveTopology.TriangleList,
            PrimitiveTypes.TriangleStrip => PrimitiveTopology.TriangleStrip,
            _ => PrimitiveTopology.Undefined
        };
    }

    private void ReleaseUnmanagedResources()
    {

    }

    /// <summary>
    /// The Direct3D wrappers are disposed only on an explicit Dispose call. The finalizer passes
    /// false and leaves them untouched.
    /// </summary>
    private void Dispose(bool disposing)
    {
        ReleaseUnmanagedResources();
        if (disposing)
        {
            _vertexBuffer?.Dispose();
            _instanceBuffer?.Dispose();
            RenderState?.Dispose();
            InputLayout?.Dispose();
            IndexBuffer?.Dispose();
            DiffuseTexture2DView?.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~DxGraphicObject()
    {
        Dispose(false);
    }
}
