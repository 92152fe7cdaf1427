/*
 * Connects the environment-and-spot lighting vertex and pixel effect files to DxShaderProgram and
 * states the five per-vertex items.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Scene objects lit by the environment light and spot lamps.
/// </summary>
public class ObjectEnvironmentAndSpotLightDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectEnvironmentAndSpotLight_Vert.fx";
    private const string PixelShaderFileName = "ObjectEnvironmentAndSpotLight_Frag.fx";

    /// <summary>
    /// The default arguments are the constants declared above; any other strings select different
    /// .fx files for the same program class.
    /// </summary>
    public ObjectEnvironmentAndSpotLightDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Identical in items and order to the other object programs here.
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
