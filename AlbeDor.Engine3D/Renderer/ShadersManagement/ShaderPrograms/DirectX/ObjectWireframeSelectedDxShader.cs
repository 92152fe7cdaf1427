/*
 * Connects the selected-wireframe vertex and pixel effect files to DxShaderProgram; everything but
 * the file names matches the plain wireframe program.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Edges of selected scene objects in wireframe fill mode.
/// </summary>
public class ObjectWireframeSelectedDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectWireframeSelected_Vert.fx";
    private const string PixelShaderFileName = "ObjectWireframeSelected_Frag.fx";

    /// <summary>
    /// Other paths may be given; the constants are the compile-time defaults.
    /// </summary>
    public ObjectWireframeSelectedDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // A fresh five-item list is returned on each call, so edits by one caller never reach
        // another.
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
