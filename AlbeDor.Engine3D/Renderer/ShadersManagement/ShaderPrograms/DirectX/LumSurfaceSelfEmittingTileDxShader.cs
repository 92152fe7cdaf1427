/*
 * Registers the self-emitting tile's vertex and pixel effect files with the DxShaderProgram base
 * and gives the vertex items its geometry holds.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Self-emitting tile surface, in its light colour.
/// </summary>
public class LumSurfaceSelfEmittingTileDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "LumSurfaceSelfEmittingTile_Vert.fx";
    private const string PixelShaderFileName = "LumSurfaceSelfEmittingTile_Frag.fx";

    /// <summary>
    /// Either file name can be overridden; passing nothing uses the two constants.
    /// </summary>
    public LumSurfaceSelfEmittingTileDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Five items (position, colour, normal, texture coordinate and colour index), returned as
        // a fresh list.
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
