/*
 * Hands the Path vertex and pixel shader files to DxShaderProgram and declares vertices of
 * position and colour only, with no normal or texture coordinate.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Route nodes and segments: position and per-vertex colour, as BuildPrimitives writes them.
/// </summary>
public class PathDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "Path_Vert.fx";
    private const string PixelShaderFileName = "Path_Frag.fx";

    public PathDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    /// <summary>
    /// Position comes before Color, and that list order is the attribute order this program
    /// declares for each vertex.
    /// </summary>
    protected override List<VertexFormatItem> GetVertexFormat()
    {
        return new List<VertexFormatItem>
        {
            VertexFormatItem.Position,
            VertexFormatItem.Color
        };
    }
}
