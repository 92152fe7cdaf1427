using AlbeDor.Mathematics;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX
{
    /// <summary>
    /// Shared by the Default, WeightBlended, PointMeshDecor and Shader3DEntity ids in ShaderStorage,
    /// so a layout change here affects all four.
    /// </summary>
    public class DefaultDxShader : DxShaderProgram
    {
        private const string VertexShaderFileName = "Default_Vert.fx";
        private const string PixelShaderFileName = "Default_Frag.fx";

        public DefaultDxShader(string vertexShaderFileName = VertexShaderFileName, string pixelShaderFileName = PixelShaderFileName)
            : base(vertexShaderFileName, pixelShaderFileName)
        { }

        /// <summary>
        /// Position then normal, 12 bytes each by the sizes noted elsewhere, giving a 24-byte
        /// stride.
        /// </summary>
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
