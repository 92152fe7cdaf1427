/*
 * Describes a shader pair: the file paths of the vertex and pixel shaders, and the constant buffer
 * size each stage needs. All four values are set once in the constructor and are read-only
 * afterwards.
 */
namespace AlbeDor.Engine3D.Renderer.Shaders;

public class ShaderDescriptor
{
    /// <summary>
    /// 节点着色器文件路径。
    /// </summary>
    public string VertexShaderFileName { get; }

    /// <summary>
    /// 节点着色器buffer大小。
    /// </summary>
    public int VertexShaderConstantBufferSize { get; }

    /// <summary>
    /// 片段着色器文件路径。
    /// </summary>
    public string PixelShaderFileName { get; }

    /// <summary>
    /// 片段着色器buffer大小。
    /// </summary>
    public int PixelShaderConstantBufferSize { get; }

    /// <summary>
    /// Both file names come first and both buffer sizes after them, which differs from the order in
    /// which the properties are declared.
    /// </summary>
    public ShaderDescriptor(
        string vertexShaderFileName,
        string pixelShaderFileName,
        int vertexShaderConstantBufferSize,
        int pixelShaderConstantBufferSize)
    {
        VertexShaderFileName = vertexShaderFileName;
        PixelShaderFileName = pixelShaderFileName;

        VertexShaderConstantBufferSize = vertexShaderConstantBufferSize;
        PixelShaderConstantBufferSize = pixelShaderConstantBufferSize;
    }
}
