/*
 * Pairs the BlackRectangle vertex and pixel shader files with a two-entry vertex layout; the
 * constructor defaults select those files, and a caller may pass others instead.
 */
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX
{
    public class BlackRectangleDxShader : DxShaderProgram
    {
        private const string VertexShaderFileName = "BlackRectangle_Vert.fx";
        private const string PixelShaderFileName = "BlackRectangle_Frag.fx";

        public BlackRectangleDxShader(string vertexShaderFileName = VertexShaderFileName, string pixelShaderFileName = PixelShaderFileName)
            : base(vertexShaderFileName, pixelShaderFileName)
        { }

        /// <summary>
        /// The layout skips Normal and Tangent, going from Position straight to Bitangent.
        /// </summary>
        protected override List<VertexFormatItem> GetVertexFormat()
        {
            return new List<VertexFormatItem>
            {
                VertexFormatItem.Position,
                VertexFormatItem.Bitangent,
            };
        }
    }
}
