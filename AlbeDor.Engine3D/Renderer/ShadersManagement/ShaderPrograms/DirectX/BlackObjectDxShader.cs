/*
 * Defines the shader program for the BlackObject vertex and pixel shader files, which it hands to
 * DxShaderProgram together with a five-entry vertex layout that the base class obtains through
 * GetVertexFormat.
 */
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX
{
    public class BlackObjectDxShader : DxShaderProgram
    {
        private const string VertexShaderFileName = "BlackObject_Vert.fx";
        private const string PixelShaderFileName = "BlackObject_Frag.fx";

        public BlackObjectDxShader(string vertexShaderFileName = VertexShaderFileName, string pixelShaderFileName = PixelShaderFileName)
            : base(vertexShaderFileName, pixelShaderFileName)
        {
        }

        /// <summary>
        /// By the byte sizes noted beside them, the five entries total 52 bytes per vertex, and
        /// each call builds a new list.
        /// </summary>
        protected override List<VertexFormatItem> GetVertexFormat()
        {
            return new List<VertexFormatItem>
                {
                    VertexFormatItem.Position, // 12
                    VertexFormatItem.Normal, // 12
                    VertexFormatItem.Tangent, // 12
                    VertexFormatItem.Bitangent, // 12
                    VertexFormatItem.ColorIndex, // 4
                };
        }
    }
}
