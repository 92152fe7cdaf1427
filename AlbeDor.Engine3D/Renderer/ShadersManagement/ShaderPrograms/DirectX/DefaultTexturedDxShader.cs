/*
 * Pairs the DefaultTextured vertex and pixel shader files with a three-entry vertex layout,
 * passing both file names on to DxShaderProgram.
 */
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX
{
    public class DefaultTexturedDxShader : DxShaderProgram
    {
        private const string VertexShaderFileName = "DefaultTextured_Vert.fx";
        private const string PixelShaderFileName = "DefaultTextured_Frag.fx";

        public DefaultTexturedDxShader(string vertexShaderFileName = VertexShaderFileName, string pixelShaderFileName = PixelShaderFileName)
            : base(vertexShaderFileName, pixelShaderFileName)
        {
        }

        /// <summary>
        /// Unlike BlackObjectDxShader this layout carries no Tangent or ColorIndex; by the noted
        /// sizes it totals 36 bytes per vertex.
        /// </summary>
        protected override List<VertexFormatItem> GetVertexFormat()
        {
            return new List<VertexFormatItem>
            {
                VertexFormatItem.Position, // 12
                VertexFormatItem.Normal, // 12
                VertexFormatItem.Bitangent // 12
            };
        }
    }
}
