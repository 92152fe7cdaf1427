/*
 * Shader program for the VertBlur vertex and pixel .fx files, either of which the constructor can
 * replace. Its vertices carry only a position followed by a texture coordinate, and a new list is
 * built on every call.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX
{
    public class VertBlurDxShader : DxShaderProgram
    {
        private const string VertexShaderFileName = "VertBlur_Vert.fx";
        private const string PixelShaderFileName = "VertBlur_Frag.fx";

        public VertBlurDxShader(string vertexShaderFileName = VertexShaderFileName, string pixelShaderFileName = PixelShaderFileName) : base(vertexShaderFileName, pixelShaderFileName) { }
        protected override List<VertexFormatItem> GetVertexFormat() => new List<VertexFormatItem> { VertexFormatItem.Position, VertexFormatItem.TextureCoordinate };
    }
}
