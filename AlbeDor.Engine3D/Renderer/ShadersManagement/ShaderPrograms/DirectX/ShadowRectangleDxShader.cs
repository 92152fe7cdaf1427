/*
 * Names the ShadowRectangle shader files for DxShaderProgram and declares position and texture
 * coordinate per vertex, matching the other screen-quad programs such as
 * OutliningRectangleDxShader.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Full-screen quad that lays the shadow texture over the scene.
/// </summary>
public class ShadowRectangleDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ShadowRectangle_Vert.fx";
    private const string PixelShaderFileName = "ShadowRectangle_Frag.fx";

    /// <summary>
    /// The constructor does no work of its own; everything beyond passing the two file names is
    /// left to the base constructor.
    /// </summary>
    public ShadowRectangleDxShader(string vertexShaderFileName = VertexShaderFileName,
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
