/*
 * Joins the forward-pass vertex and pixel effect files to the DxShaderProgram base and lists five
 * per-vertex items.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Scene objects lit in one forward pass.
/// </summary>
public class ObjectIlluminableForwardDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectIlluminableForward_Vert.fx";
    private const string PixelShaderFileName = "ObjectIlluminableForward_Frag.fx";

    /// <summary>
    /// Both arguments go straight to the base; omitting them picks the constants.
    /// </summary>
    public ObjectIlluminableForwardDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Items in order: position, colour, normal, texture coordinate, colour index, as a fresh
        // list every call.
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
