/*
 * Pairs the Decor vertex and pixel shader files with a vertex layout of Position and Normal only,
 * the same two entries DefaultDxShader returns; the constructor lets other file names replace the
 * defaults.
 */
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX
{
    public class DecorDxShader : DxShaderProgram
    {
        private const string VertexShaderFileName = "Decor_Vert.fx";
        private const string PixelShaderFileName = "Decor_Frag.fx";

        public DecorDxShader(string vertexShaderFileName = VertexShaderFileName, string pixelShaderFileName = PixelShaderFileName)
            : base(vertexShaderFileName, pixelShaderFileName)
        { }

        protected override List<VertexFormatItem> GetVertexFormat()
        {
            return new List<VertexFormatItem>
            {
                VertexFormatItem.Position,
                VertexFormatItem.Normal,
            };
        }
    }
}
