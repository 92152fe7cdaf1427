/*
 * Hands the thickness-outlining vertex and pixel effect files to DxShaderProgram; only the file
 * names differ from the plain outlining program.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Selected objects written to the outlining target, grown by the outline thickness.
/// </summary>
public class ObjectOutliningThicknessDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectOutliningThickness_Vert.fx";
    private const string PixelShaderFileName = "ObjectOutliningThickness_Frag.fx";

    /// <summary>
    /// Each optional argument defaults to its constant above; the base receives whatever is passed.
    /// </summary>
    public ObjectOutliningThicknessDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Position, colour, normal, texture coordinate and colour index, in that order, as a new
        // list per call.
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
