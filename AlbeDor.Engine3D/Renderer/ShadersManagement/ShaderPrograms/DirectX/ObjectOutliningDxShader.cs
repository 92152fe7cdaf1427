/*
 * Pairs the outlining vertex and pixel effect files with the DxShaderProgram base and declares the
 * items each vertex carries.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Selected objects written to the outlining target.
/// </summary>
public class ObjectOutliningDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectOutlining_Vert.fx";
    private const string PixelShaderFileName = "ObjectOutlining_Frag.fx";

    /// <summary>
    /// The defaults are the const file names, so a call without arguments always loads the same two
    /// files.
    /// </summary>
    public ObjectOutliningDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Same five-item format as the lit object programs here.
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
