/*
 * Supplies the unlit object vertex and pixel effect files to DxShaderProgram, together with the
 * vertex format.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Scene objects in their material colour, without lighting.
/// </summary>
public class ObjectNoLightDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectNoLight_Vert.fx";
    private const string PixelShaderFileName = "ObjectNoLight_Frag.fx";

    /// <summary>
    /// Callers may pass other paths; when none are given, the constants above are loaded.
    /// </summary>
    public ObjectNoLightDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // The list still includes normal and colour index, matching the lit object programs here.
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
