/*
 * Gives DxShaderProgram the Selection shader files and a five-item vertex layout: position,
 * colour, normal, texture coordinate and colour index.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Writes each object's selection index for picking by colour.
/// </summary>
public class SelectionDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "Selection_Vert.fx";
    private const string PixelShaderFileName = "Selection_Frag.fx";

    public SelectionDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    /// <summary>
    /// The same five items, in the same order, appear in SelectionThicknessDxShader,
    /// TransformedDxShader and both TransparentObject shader programs.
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
