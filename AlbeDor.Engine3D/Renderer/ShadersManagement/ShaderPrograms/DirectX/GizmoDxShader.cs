/*
 * Shader program for the Gizmo_Vert.fx and Gizmo_Frag.fx pair, whose vertices carry a position and
 * a color; the constructor also accepts other file names.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

public class GizmoDxShader : DxShaderProgram
{
    #region Private Structure Fields

    private const string VertexShaderFileName = "Gizmo_Vert.fx";
    private const string PixelShaderFileName = "Gizmo_Frag.fx";

    #endregion

    #region Private Structure Methods

    /// <summary>
    /// POSITION sits at offset 0 and COLOR at 16, so each vertex is 32 bytes.
    /// </summary>
    protected override List<VertexFormatItem> GetVertexFormat()
    {
        return new List<VertexFormatItem>
        {
            VertexFormatItem.Position,
            VertexFormatItem.Color
        };
    }

    #endregion

    #region Public Constructors

    public GizmoDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    #endregion
}
