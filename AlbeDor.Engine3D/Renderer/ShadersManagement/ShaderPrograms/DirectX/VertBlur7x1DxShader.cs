/*
 * Shader program for the VertBlur7x1 vertex and pixel .fx files, either of which the constructor
 * can replace. Its vertices carry only a position followed by a texture coordinate, and a new list
 * is built on every call.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX
{
    public class VertBlur7x1DxShader : DxShaderProgram
    {
        private const string VertexShaderFileName = "VertBlur7x1_Vert.fx";
        private const string PixelShaderFileName = "VertBlur7x1_Frag.fx";

        public VertBlur7x1DxShader(string vertexShaderFileName = VertexShaderFileName, string pixelShaderFileName = PixelShaderFileName) : base(vertexShaderFileName, pixelShaderFileName) { }
        protected override List<VertexFormatItem> GetVertexFormat() => new List<VertexFormatItem> { VertexFormatItem.Position, VertexFormatItem.TextureCoordinate };
    }
}
