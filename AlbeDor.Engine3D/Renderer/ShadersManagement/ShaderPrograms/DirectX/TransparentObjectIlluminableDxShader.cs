/*
 * Shader program that pairs the TransparentObjectIlluminable vertex and pixel .fx files with a
 * five-element vertex format. Callers may replace either file name through the constructor.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX
{
    public class TransparentObjectIlluminableDxShader : DxShaderProgram
    {
        private const string VertexShaderFileName = "TransparentObjectIlluminable_Vert.fx";
        private const string PixelShaderFileName = "TransparentObjectIlluminable_Frag.fx";

        public TransparentObjectIlluminableDxShader(string vertexShaderFileName = VertexShaderFileName, string pixelShaderFileName = PixelShaderFileName) : base(vertexShaderFileName, pixelShaderFileName) { }
        /// <summary>
        /// Element order matches the interleaving in DxLod.BuildVertexBuffer: position, color,
        /// normal, texture coordinate, then color index. A new list is built on every call.
        /// </summary>
        protected override List<VertexFormatItem> GetVertexFormat()
        {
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
}
