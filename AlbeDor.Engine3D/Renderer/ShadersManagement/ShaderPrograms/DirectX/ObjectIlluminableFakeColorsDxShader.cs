/*
 * Gives DxShaderProgram the false-colour vertex and pixel effect files and the layout of each
 * vertex its objects carry.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

/// <summary>
/// Scene objects coloured by illuminance (false colours).
/// </summary>
public class ObjectIlluminableFakeColorsDxShader : DxShaderProgram
{
    private const string VertexShaderFileName = "ObjectIlluminableFakeColors_Vert.fx";
    private const string PixelShaderFileName = "ObjectIlluminableFakeColors_Frag.fx";

    /// <summary>
    /// Default parameter values must be compile-time constants in C#, which is why the file names
    /// are const rather than static readonly.
    /// </summary>
    public ObjectIlluminableFakeColorsDxShader(string vertexShaderFileName = VertexShaderFileName,
        string pixelShaderFileName = PixelShaderFileName)
        : base(vertexShaderFileName, pixelShaderFileName)
    {
    }

    protected override List<VertexFormatItem> GetVertexFormat()
    {
        // Same five items, in the same order, as the other object programs here.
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
