/*
 * Supplies the spot luminous-surface vertex and pixel effect files to the DxShaderProgram base,
 * along with the vertex format.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Luminous surface of a spot luminaire, in its light colour.
/// </summary>
public class LumSurfaceSpotDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "LumSurfaceSpot_Vert.fx";
    private const string PixelShaderFileName = "LumSurfaceSpot_Frag.fx";

    /// <summary>
    /// The base receives the arguments as given; with none, it gets the two file-name constants.
    /// </summary>
    public LumSurfaceSpotDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // The order here is position, colour, normal, texture coordinate, colour index, and the
        // list is new on each call.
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
