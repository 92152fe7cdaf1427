/*
 * Binds the self-emitting tube's effect files to DxShaderProgram; apart from the file names, it
 * matches the tile program exactly.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Self-emitting tube surface, in its light colour.
/// </summary>
public class LumSurfaceSelfEmittingTubeDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "LumSurfaceSelfEmittingTube_Vert.fx";
    private const string PixelShaderFileName = "LumSurfaceSelfEmittingTube_Frag.fx";

    /// <summary>
    /// Passes both paths to the base unchanged; the defaults are the constants because optional
    /// parameters need compile-time values.
    /// </summary>
    public LumSurfaceSelfEmittingTubeDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // A new list each call, so no caller shares it with another.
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
