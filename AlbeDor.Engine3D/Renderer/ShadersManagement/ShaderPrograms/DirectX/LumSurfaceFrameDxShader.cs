/*
 * Feeds the frame vertex and pixel effect files to the DxShaderProgram base and declares its
 * per-vertex layout.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Frame around a luminous surface, in its material colour.
/// </summary>
public class LumSurfaceFrameDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "LumSurfaceFrame_Vert.fx";
    private const string PixelShaderFileName = "LumSurfaceFrame_Frag.fx";

    /// <summary>
    /// The defaults resolve at compile time to the constants, so every call without arguments loads
    /// the same two files.
    /// </summary>
    public LumSurfaceFrameDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Same five items, in the same order, as the luminous-surface programs in this document.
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
