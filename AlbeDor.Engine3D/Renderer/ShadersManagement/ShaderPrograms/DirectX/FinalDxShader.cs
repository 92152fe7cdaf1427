/*
 * Shader program for the Final_Vert.fx and Final_Frag.fx pair, whose vertices carry a position and
 * a texture coordinate; other file names can be passed to the constructor.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

public class FinalDxShader : DxShaderProgram
{
    #region Private Structure Fields

    private const string VertexShaderFileName = "Final_Vert.fx";
    private const string PixelShaderFileName = "Final_Frag.fx";

    #endregion

    #region Private Structure Methods

    /// <summary>
    /// POSITION lands at offset 0 and TEXCOORD at 16, so each vertex is 24 bytes.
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

    public FinalDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    #endregion
}
