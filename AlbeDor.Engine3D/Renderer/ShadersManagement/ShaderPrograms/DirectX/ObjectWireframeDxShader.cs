/*
 * Feeds the wireframe vertex and pixel effect files to the DxShaderProgram base and states its
 * per-vertex items.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Scene object edges in wireframe fill mode.
/// </summary>
public class ObjectWireframeDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectWireframe_Vert.fx";
    private const string PixelShaderFileName = "ObjectWireframe_Frag.fx";

    /// <summary>
    /// Without arguments, the two file-name constants are passed on to the base.
    /// </summary>
    public ObjectWireframeDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Same items and order as the other object programs in this document, returned as a new
        // list.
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
