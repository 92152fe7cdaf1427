/*
 * Names the vertex and pixel .fx files for the DxShaderProgram base and lists the five items each
 * vertex carries.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Luminous surface seen directly, in its light colour.
/// </summary>
public class LumSurfaceDirectViewDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "LumSurfaceDirectView_Vert.fx";
    private const string PixelShaderFileName = "LumSurfaceDirectView_Frag.fx";

    /// <summary>
    /// The optional paths let a caller load other .fx files; their defaults must be const because
    /// C# accepts only compile-time constants as default values.
    /// </summary>
    public LumSurfaceDirectViewDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Built anew on every call, so a caller that edits the list leaves later calls unaffected.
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
