/*
 * Gives the DxShaderProgram base the spot-light-only vertex and pixel effect files and the format
 * of each vertex.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Scene objects lit by spot lamps only.
/// </summary>
public class ObjectSpotLightOnlyDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectSpotLightOnly_Vert.fx";
    private const string PixelShaderFileName = "ObjectSpotLightOnly_Frag.fx";

    /// <summary>
    /// Any path left out falls back to the matching constant above.
    /// </summary>
    public ObjectSpotLightOnlyDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // The same five items, in the same order, used by the other object programs here.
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
