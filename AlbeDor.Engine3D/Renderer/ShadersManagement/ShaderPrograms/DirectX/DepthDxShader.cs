/*
 * Supplies DxShaderProgram with only a vertex shader file, passing null where the other shader
 * classes pass a pixel shader file name, and reports the same five-entry vertex layout as
 * BlackObjectDxShader.
 */
using AlbeDor.Mathematics;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX
{
    public class DepthDxShader : DxShaderProgram
    {
        private const string VertexShaderFileName = "Depth_Vert.fx";
        private const string PixelShaderFileName = "Depth_Frag.fx";

        /// <summary>
        /// Only the vertex file can be overridden; the second base argument is null on every call.
        /// </summary>
        public DepthDxShader(string vertexShaderFileName = VertexShaderFileName)
            : base(vertexShaderFileName, null)
        {
        }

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
