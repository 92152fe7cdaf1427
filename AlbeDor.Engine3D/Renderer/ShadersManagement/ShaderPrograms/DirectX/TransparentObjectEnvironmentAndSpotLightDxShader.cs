/*
 * Binds the TransparentObjectEnvironmentAndSpotLight shader files to DxShaderProgram and declares
 * per-vertex position, colour, normal, texture coordinate and colour index.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Transparent objects lit by the environment light and spot lamps.
/// </summary>
public class TransparentObjectEnvironmentAndSpotLightDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "TransparentObjectEnvironmentAndSpotLight_Vert.fx";
    private const string PixelShaderFileName = "TransparentObjectEnvironmentAndSpotLight_Frag.fx";

    public TransparentObjectEnvironmentAndSpotLightDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    /// <summary>
    /// The layout matches TransparentObjectEnvironmentLightOnlyDxShader item for item; only the
    /// default shader files set the two programs apart.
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
