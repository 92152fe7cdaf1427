/*
 * Passes the SimpleBlur vertex and pixel shader files to DxShaderProgram and declares a vertex of
 * position and texture coordinate.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Box blur of a screen texture.
/// </summary>
public class SimpleBlurDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "SimpleBlur_Vert.fx";
    private const string PixelShaderFileName = "SimpleBlur_Frag.fx";

    public SimpleBlurDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    /// <summary>
    /// Two items only: neither colour nor normal is part of this layout, unlike the scene mesh
    /// programs.
    /// </summary>
    protected override List<VertexFormatItem> GetVertexFormat()
    {
        return new List<VertexFormatItem>
        {
            VertexFormatItem.Position,
            VertexFormatItem.TextureCoordinate
        };
    }
}
