/*
 * Binds the SkyboxNoLight shader files to DxShaderProgram with a layout of position, colour and
 * texture coordinate per vertex.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Skybox cube drawn with its texture or colour as is, without the environment light.
/// </summary>
public class SkyboxNoLightDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "SkyboxNoLight_Vert.fx";
    private const string PixelShaderFileName = "SkyboxNoLight_Frag.fx";

    /// <summary>
    /// Defaults come from the constants; any pair of file names may be passed, and the vertex
    /// layout below stays the same for all of them.
    /// </summary>
    public SkyboxNoLightDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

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
