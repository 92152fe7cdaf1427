/*
 * Hands the Transformed shader files to DxShaderProgram together with the five-item layout of
 * position, colour, normal, texture coordinate and colour index.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Objects being moved: the scene mesh layout, drawn flat with their material colour.
/// </summary>
public class TransformedDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "Transformed_Vert.fx";
    private const string PixelShaderFileName = "Transformed_Frag.fx";

    public TransformedDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    /// <summary>
    /// Each call builds a fresh list in the order position, colour, normal, texture coordinate,
    /// colour index; the selection shader programs declare the same order.
    /// </summary>
    protected override List<VertexFormatItem> GetVertexFormat()
    {
        return new List<VertexFormatItem>
        {
            VertexFormatItem.Position,
            VertexFormatItem.Color,
            VertexFormatItem.Normal,
            VertexFormatItem.TextureCoordinate,
            VertexFormatItem.ColorIndex
        };
    }
}
