using System.Collections.Generic;
using System.Text.RegularExpressions;
using AlbeDor.ShaderEffects.Gl;
using AlbeDor.ShaderEffects.LCShaders;
using ShaderEffects.GlObjects;
using Silk.NET.OpenGL;

namespace ShaderEffects.GlEffects
{
    /// <summary>
    /// A fragment shader drawn over a full-view quad into its own frame buffer.
    /// </summary>
    public class GlEffect
    {
        private const string VertexAttribute = "lcPosition";
        private const string DefaultVersion = "#version 330 core";
        private static readonly Regex VersionRegex = new(@"^\s*#version[^\r\n]*", RegexOptions.Multiline);

        private readonly GlQuad _quad;
        private readonly GlFrameBuffer _frameBuffer = new();

        public GlProgram Program { get; }

        private GlEffect(GlProgram program, GlQuad quad)
        {
            Program = program;
            _quad = quad;
        }

        /// <summary>
        /// The fragment source is compiled as it is, so error lines are lines of the file. The vertex
        /// stage takes the fragment's #version line.
        /// </summary>
        public static GlEffect? Create(GL gl, string fragmentSource, List<LCShaderError> errors)
        {
            var version = VersionRegex.Match(fragmentSource) is { Success: true } match ? match.Value.Trim() : DefaultVersion;
            var vertexSource = $"{version}\nin vec2 {VertexAttribute};\nvoid main()\n{{\n    gl_Position = vec4({VertexAttribute}, 0.0, 1.0);\n}}\n";
            var program = GlProgram.Create(gl, vertexSource, fragmentSource, VertexAttribute, errors);
            return program == null ? null : new GlEffect(program, new GlQuad(gl));
        }

        public void Use(GL gl) => Program.Use(gl);

        /// <summary>
        /// Draws with the program in use and reads the frame into target; false when the frame buffer
        /// cannot be made or GL reports an error.
        /// </summary>
        public bool Draw(GL gl, int width, int height, PixelFormat pixelFormat, byte[] target)
        {
            while (gl.GetError() != GLEnum.NoError) { }
            if (!_frameBuffer.Bind(gl, width, height))
                return false;
            gl.Viewport(0, 0, (uint)width, (uint)height);
            gl.Disable(EnableCap.DepthTest);
            gl.Disable(EnableCap.Blend);
            gl.ClearColor(0f, 0f, 0f, 1f);
            gl.Clear(ClearBufferMask.ColorBufferBit);
            Program.Use(gl);
            _quad.Draw(gl);
            _frameBuffer.Read(gl, pixelFormat, GlService.GetBytesPerPixel(pixelFormat), target);
            gl.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
            return gl.GetError() == GLEnum.NoError;
        }

        public void Delete(GL gl)
        {
            _frameBuffer.Delete(gl);
            _quad.Delete(gl);
            Program.Delete(gl);
        }
    }
}
