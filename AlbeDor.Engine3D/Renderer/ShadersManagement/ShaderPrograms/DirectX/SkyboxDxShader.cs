/*
 * Gives DxShaderProgram the Skybox shader files and a three-item vertex layout of position, colour
 * and texture coordinate, with no normal.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Skybox cube: position, colour and cross-layout texture coordinates, lit by the environment light.
/// </summary>
public class SkyboxDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "Skybox_Vert.fx";
    private const string PixelShaderFileName = "Skybox_Frag.fx";

    public SkyboxDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    /// <summary>
    /// Same three items as SkyboxNoLightDxShader; the two programs differ only in their default
    /// file names.
    /// </summary>
    protected override List<VertexFormatItem> GetVertexFormat()
    {
        return new List<VertexFormatItem>
        {
            VertexFormatItem.Position,
            VertexFormatItem.Color,
            VertexFormatItem.TextureCoordinate
        };
    }
}
