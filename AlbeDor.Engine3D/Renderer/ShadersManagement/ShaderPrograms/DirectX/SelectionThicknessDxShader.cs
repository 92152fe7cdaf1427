/*
 * Supplies the SelectionThickness shader files to DxShaderProgram with the five-item layout of
 * position, colour, normal, texture coordinate and colour index, identical to the layout of
 * SelectionDxShader.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Writes the selection index, grown by the outline thickness.
/// </summary>
public class SelectionThicknessDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "SelectionThickness_Vert.fx";
    private const string PixelShaderFileName = "SelectionThickness_Frag.fx";

    /// <summary>
    /// Only the default file names separate this class from SelectionDxShader; a caller passing the
    /// Selection file names here would get the same file names and layout as that class.
    /// </summary>
    public SelectionThicknessDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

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
