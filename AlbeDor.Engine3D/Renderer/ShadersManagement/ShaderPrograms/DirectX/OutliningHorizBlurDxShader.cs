/*
 * Binds the OutliningHorizBlur vertex and pixel shader files to DxShaderProgram and declares a
 * two-item vertex layout of position and texture coordinate, the layout a textured screen quad
 * uses.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Horizontal blur of the outlining texture.
/// </summary>
public class OutliningHorizBlurDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "OutliningHorizBlur_Vert.fx";
    private const string PixelShaderFileName = "OutliningHorizBlur_Frag.fx";

    /// <summary>
    /// Both file names default to the constants above; passing others swaps in different shader
    /// sources while the vertex layout stays the same.
    /// </summary>
    public OutliningHorizBlurDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        return new List<VertexFormatItem>
        {
            VertexFormatItem.Position,
            VertexFormatItem.TextureCoordinate
        };
    }
}
