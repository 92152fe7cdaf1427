/*
 * Names the OutliningVertBlur shader files for DxShaderProgram and gives a position plus
 * texture-coordinate vertex layout; apart from the file names it matches
 * OutliningHorizBlurDxShader.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Vertical blur of the outlining texture.
/// </summary>
public class OutliningVertBlurDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "OutliningVertBlur_Vert.fx";
    private const string PixelShaderFileName = "OutliningVertBlur_Frag.fx";

    /// <summary>
    /// Callers may pass other file names; the defaults are the two constants, and the layout stays
    /// fixed whatever files are given.
    /// </summary>
    public OutliningVertBlurDxShader(string vertexShaderFileName = VertexShaderFileName,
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
