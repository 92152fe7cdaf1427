/*
 * Shader program for the GlowRectangle_Vert.fx and GlowRectangle_Frag.fx pair, whose vertices
 * carry a position and a texture coordinate; other file names can replace the defaults.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

public class GlowRectangleDxShader : DxShaderProgram
{
    #region Private Structure Fields

    private const string VertexShaderFileName = "GlowRectangle_Vert.fx";
    private const string PixelShaderFileName = "GlowRectangle_Frag.fx";

    #endregion

    #region Private Structure Methods

    /// <summary>
    /// POSITION sits at offset 0 and TEXCOORD at 16, so each vertex is 24 bytes.
    /// </summary>
    protected override List<VertexFormatItem> GetVertexFormat()
    {
        return new List<VertexFormatItem>
        {
            VertexFormatItem.Position,
            VertexFormatItem.TextureCoordinate
        };
    }

    #endregion

    #region Public Constructors

    public GlowRectangleDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    #endregion
}
