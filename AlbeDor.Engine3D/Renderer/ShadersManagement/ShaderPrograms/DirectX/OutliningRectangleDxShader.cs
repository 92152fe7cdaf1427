/*
 * Pairs the OutliningRectangle vertex and pixel shader files with DxShaderProgram and a vertex
 * layout of position then texture coordinate, the same two items the outlining blur programs
 * declare.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Full-screen quad that reads the outlining target.
/// </summary>
public class OutliningRectangleDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "OutliningRectangle_Vert.fx";
    private const string PixelShaderFileName = "OutliningRectangle_Frag.fx";

    public OutliningRectangleDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    /// <summary>
    /// Builds a new list on each call, so a caller that changes the returned list does not affect
    /// later calls.
    /// </summary>
    protected override List<VertexFormatItem> GetVertexFormat()
    {
        return new List<VertexFormatItem>
        {
            VertexFormatItem.Position,
            VertexFormatItem.TextureCoordinate
        };
    }
}
