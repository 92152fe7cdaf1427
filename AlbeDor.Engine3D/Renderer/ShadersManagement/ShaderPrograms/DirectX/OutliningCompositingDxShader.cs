/*
 * Registers the outline-compositing vertex and pixel effect files with DxShaderProgram and gives a
 * two-item vertex format.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Lays the blurred outline over the final image.
/// </summary>
public class OutliningCompositingDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "OutliningCompositing_Vert.fx";
    private const string PixelShaderFileName = "OutliningCompositing_Frag.fx";

    /// <summary>
    /// Both paths default to the constants above and are passed through unchanged.
    /// </summary>
    public OutliningCompositingDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Only position and texture coordinate, unlike the five-item format of the object and
        // luminous-surface programs here.
        return new List<VertexFormatItem>
        {
            VertexFormatItem.Position,
            VertexFormatItem.TextureCoordinate
        };
    }
}
