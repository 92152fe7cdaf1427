/*
 * Hands the environment-light-only vertex and pixel effect files to the DxShaderProgram base and
 * reports the vertex items its meshes carry.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Scene objects lit by the environment light only.
/// </summary>
public class ObjectEnvironmentLightOnlyDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectEnvironmentLightOnly_Vert.fx";
    private const string PixelShaderFileName = "ObjectEnvironmentLightOnly_Frag.fx";

    /// <summary>
    /// Calling it with no arguments loads the two files named by the constants.
    /// </summary>
    public ObjectEnvironmentLightOnlyDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Built fresh per call: position, colour, normal, texture coordinate, colour index.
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
