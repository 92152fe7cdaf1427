/*
 * Ties the illuminable-object vertex and pixel effect files to DxShaderProgram and returns the
 * five-item vertex format.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Scene objects lit by the environment light and the lamps.
/// </summary>
public class ObjectIlluminableDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectIlluminable_Vert.fx";
    private const string PixelShaderFileName = "ObjectIlluminable_Frag.fx";

    /// <summary>
    /// Overriding either name changes which file the base receives; the constants serve only as
    /// defaults.
    /// </summary>
    public ObjectIlluminableDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Returned as a new list, so a caller cannot alter the format seen by later calls.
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
