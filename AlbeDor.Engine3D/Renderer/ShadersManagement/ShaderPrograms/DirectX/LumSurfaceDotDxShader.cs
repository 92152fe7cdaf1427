/*
 * Pairs the dot luminous-surface vertex and pixel effect files with a vertex format of position,
 * colour, normal, texture coordinate and colour index.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Luminous surface of a dot (pixel) luminaire, in its light colour.
/// </summary>
public class LumSurfaceDotDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "LumSurfaceDot_Vert.fx";
    private const string PixelShaderFileName = "LumSurfaceDot_Frag.fx";

    /// <summary>
    /// Called without arguments, it passes the constants above to the base; other paths swap in
    /// different .fx files.
    /// </summary>
    public LumSurfaceDotDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // A new list is returned per call, so callers never share one instance.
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
