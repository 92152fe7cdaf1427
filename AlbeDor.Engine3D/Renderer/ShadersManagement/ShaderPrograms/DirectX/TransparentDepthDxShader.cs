/*
 * Passes the TransparentDepth shader files to DxShaderProgram and declares a five-item layout of
 * position, normal, tangent, bitangent and texture coordinate.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Depth pass for transparent objects; same layout as DepthDxShader, so it reads the scene's LOD buffers.
/// </summary>
public class TransparentDepthDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "TransparentDepth_Vert.fx";
    private const string PixelShaderFileName = "TransparentDepth_Frag.fx";

    public TransparentDepthDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    /// <summary>
    /// Unlike the transparent object programs, this layout carries tangent and bitangent but no
    /// colour or colour index, so its vertex data must be built with those fields.
    /// </summary>
    protected override List<VertexFormatItem> GetVertexFormat()
    {
        return new List<VertexFormatItem>
        {
            VertexFormatItem.Position,
            VertexFormatItem.Normal,
            VertexFormatItem.Tangent,
            VertexFormatItem.Bitangent,
            VertexFormatItem.TextureCoordinate
        };
    }
}
