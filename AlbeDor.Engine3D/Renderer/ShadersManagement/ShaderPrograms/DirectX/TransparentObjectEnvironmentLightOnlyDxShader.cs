/*
 * Gives DxShaderProgram the TransparentObjectEnvironmentLightOnly shader files and the same
 * five-item vertex layout used by the environment-and-spot-light program.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Transparent objects lit by the environment light only.
/// </summary>
public class TransparentObjectEnvironmentLightOnlyDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "TransparentObjectEnvironmentLightOnly_Vert.fx";
    private const string PixelShaderFileName = "TransparentObjectEnvironmentLightOnly_Frag.fx";

    /// <summary>
    /// Both names default to the constants above; replacing one file while keeping the other pairs
    /// a custom stage with a default one under this fixed layout.
    /// </summary>
    public TransparentObjectEnvironmentLightOnlyDxShader(string vertexShaderFileName = VertexShaderFileName,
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
            VertexFormatItem.Normal,
            VertexFormatItem.TextureCoordinate,
            VertexFormatItem.ColorIndex
        };
    }
}
