/*
 * Keeps one off-screen render target sized to the last request. Bind rebuilds the frame buffer and
 * its colour render buffer only when none exists or the size changed, and leaves it bound. Read
 * copies the bound frame out and flips its rows. Delete frees both handles and zeroes them, so a
 * later Bind starts fresh.
 */
using System;
using Silk.NET.OpenGL;

namespace ShaderEffects.GlObjects
{
    /// <summary>
    /// An off-screen frame buffer with an RGBA8 colour render buffer.
    /// </summary>
    public class GlFrameBuffer
    {
        public uint Handle { get; private set; }
        public uint ColorBuffer { get; private set; }
        public int Width { get; private set; }
        /// <summary>
        /// The size of the current storage. Read uses these rather than a caller's size, so target
        /// must hold Width * Height * bytesPerPixel bytes.
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// Binds the frame buffer, making it anew when the size changed; false when it is incomplete.
        /// </summary>
        public bool Bind(GL gl, int width, int height)
        {
            if (Handle == 0 || Width != width || Height != height)
            {
                // The old objects are freed first so a resize does not leak them; with zero
                // handles Delete does nothing.
                Delete(gl);
                Handle = gl.GenFramebuffer();
                ColorBuffer = gl.GenRenderbuffer();
                gl.BindRenderbuffer(RenderbufferTarget.Renderbuffer, ColorBuffer);
                gl.RenderbufferStorage(RenderbufferTarget.Renderbuffer, InternalFormat.Rgba8, (uint)width, (uint)height);
                gl.BindFramebuffer(FramebufferTarget.Framebuffer, Handle);
                gl.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, RenderbufferTarget.Renderbuffer, ColorBuffer);
                Width = width;
                Height = height;
            }
            gl.BindFramebuffer(FramebufferTarget.Framebuffer, Handle);
            return gl.CheckFramebufferStatus(FramebufferTarget.Framebuffer) == GLEnum.FramebufferComplete;
        }

        /// <summary>
        /// Reads the bound frame into target, top row first.
        /// </summary>
        public unsafe void Read(GL gl, PixelFormat pixelFormat, int bytesPerPixel, byte[] target)
        {
            // Pack alignment 1 keeps rows tightly packed. With the default of 4, an RGB row of
            // width 5 (15 bytes) would be padded to 16 and the stride below would not match.
            gl.PixelStore(PixelStoreParameter.PackAlignment, 1);
            fixed (byte* p = target)
            {
                gl.ReadPixels(0, 0, (uint)Width, (uint)Height, pixelFormat, PixelType.UnsignedByte, p);
            }
            // GL rows start at the bottom.
            var stride = Width * bytesPerPixel;
            var temp = new byte[stride];
            // Swaps pairs of rows from both ends toward the middle. With Height 5, rows 0/4 and
            // 1/3 swap and row 2 stays; a Height of 0 or 1 swaps nothing.
            for (int top = 0, bottom = Height - 1; top < bottom; top++, bottom--)
            {
                var a = target.AsSpan(top * stride, stride);
                var b = target.AsSpan(bottom * stride, stride);
                a.CopyTo(temp);
                b.CopyTo(a);
                temp.CopyTo(b);
            }
        }

        public void Delete(GL gl)
        {
            if (Handle != 0)
                gl.DeleteFramebuffer(Handle);
            if (ColorBuffer != 0)
                gl.DeleteRenderbuffer(ColorBuffer);
            Handle = 0;
            ColorBuffer = 0;
        }
    }
}
