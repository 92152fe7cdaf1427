/*
 * Shader program for the Voxel vertex and pixel .fx files, either of which the constructor can
 * replace.
 */
using System.Collections.Generic;
using AlbeDor.Mathematics;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX
{
    public class VoxelDxShader : DxShaderProgram
    {
        private const string VertexShaderFileName = "Voxel_Vert.fx";
        private const string PixelShaderFileName = "Voxel_Frag.fx";

        public VoxelDxShader(string vertexShaderFileName = VertexShaderFileName, string pixelShaderFileName = PixelShaderFileName) : base(vertexShaderFileName, pixelShaderFileName) { }
        /// <summary>
        /// Only position then color; the normal, texture coordinate and color index elements used
        /// by the transparent-object programs are absent, and a new list is built on every call.
        /// </summary>
        protected override List<VertexFormatItem> GetVertexFormat()
        {
            return new List<VertexFormatItem>
            {
                VertexFormatItem.Position,
                VertexFormatItem.Color
            };
        }
    }
}
