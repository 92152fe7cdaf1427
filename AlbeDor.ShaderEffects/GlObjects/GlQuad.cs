/*
 * Uploads four corner positions once into a buffer recorded in a vertex array, then draws them as
 * a triangle strip that fills clip space; Delete frees both objects.
 */
using Silk.NET.OpenGL;

namespace ShaderEffects.GlObjects
{
    /// <summary>
    /// Two triangles covering the whole view, positions in attribute 0.
    /// </summary>
    public class GlQuad
    {
        /// <summary>
        /// Pairs of x, y in strip order: triangles 0-1-2 and 1-2-3 together span -1 to 1 on both
        /// axes.
        /// </summary>
        private static readonly float[] Corners = [-1f, -1f, 1f, -1f, -1f, 1f, 1f, 1f];

        public uint VertexArray { get; }
        public uint VertexBuffer { get; }

        public unsafe GlQuad(GL gl)
        {
            VertexArray = gl.GenVertexArray();
            gl.BindVertexArray(VertexArray);
            VertexBuffer = gl.GenBuffer();
            gl.BindBuffer(BufferTargetARB.ArrayBuffer, VertexBuffer);
            gl.BufferData<float>(BufferTargetARB.ArrayBuffer, Corners, BufferUsageARB.StaticDraw);
            // Tightly packed float pairs from the start of the buffer, read as attribute 0, the
            // slot GlProgram binds to its vertex input.
            gl.VertexAttribPointer(0, 2, VertexAttribPointerType.Float, false, 0, null);
            gl.EnableVertexAttribArray(0);
            gl.BindVertexArray(0);
        }

        public void Draw(GL gl)
        {
            gl.BindVertexArray(VertexArray);
            gl.DrawArrays(PrimitiveType.TriangleStrip, 0, 4);
            gl.BindVertexArray(0);
        }

        public void Delete(GL gl)
        {
            gl.DeleteVertexArray(VertexArray);
            gl.DeleteBuffer(VertexBuffer);
        }
    }
}
