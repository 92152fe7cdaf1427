/*
 * Builds a headless GL 3.3 core context through EGL. It opens a display, binds the OpenGL API,
 * picks an RGBA8 config, creates the context, and then tries to make it current with no surface,
 * adding a 1x1 pbuffer only when that fails. The constructor leaves the context released, so the
 * thread that will draw must call MakeCurrent itself; GetProcAddress then serves as the loader for
 * GL entry points. Dispose releases the context and destroys the surface and context but leaves
 * the display initialized.
 */
using System;
using System.Runtime.InteropServices;

namespace AlbeDor.ShaderEffects.Gl
{
    /// <summary>
    /// An OpenGL 3.3 core context without a window, made through EGL (Mesa's surfaceless platform,
    /// else the default display with a 1x1 pbuffer). It is current only while a job runs.
    /// </summary>
    internal sealed class EglContext : IDisposable
    {
        /// <summary>
        /// The library is bound by this file name, so a context can be made only where the loader
        /// finds libEGL.so.1.
        /// </summary>
        private const string Library = "libEGL.so.1";

        /// <summary>
        /// Attribute arrays passed to EGL are flat key, value pairs ended by EGL_NONE.
        /// </summary>
        private const int EGL_NONE = 0x3038;
        private const int EGL_RED_SIZE = 0x3024;
        private const int EGL_GREEN_SIZE = 0x3023;
        private const int EGL_BLUE_SIZE = 0x3022;
        private const int EGL_ALPHA_SIZE = 0x3021;
        private const int EGL_SURFACE_TYPE = 0x3033;
        private const int EGL_PBUFFER_BIT = 0x0001;
        private const int EGL_RENDERABLE_TYPE = 0x3040;
        private const int EGL_OPENGL_BIT = 0x0008;
        private const int EGL_WIDTH = 0x3057;
        private const int EGL_HEIGHT = 0x3056;
        private const int EGL_OPENGL_API = 0x30A2;
        private const int EGL_CONTEXT_MAJOR_VERSION = 0x3098;
        private const int EGL_CONTEXT_MINOR_VERSION = 0x30FB;
        private const int EGL_CONTEXT_OPENGL_PROFILE_MASK = 0x30FD;
        private const int EGL_CONTEXT_OPENGL_CORE_PROFILE_BIT = 0x0001;
        private const int EGL_PLATFORM_SURFACELESS_MESA = 0x31DD;

        [DllImport(Library)] private static extern IntPtr eglGetProcAddress(string procname);
        [DllImport(Library)] private static extern IntPtr eglGetDisplay(IntPtr displayId);
        [DllImport(Library)] private static extern IntPtr eglGetPlatformDisplay(int platform, IntPtr nativeDisplay, IntPtr[] attribs);
        [DllImport(Library)] private static extern bool eglInitialize(IntPtr display, out int major, out int minor);
        [DllImport(Library)] private static extern bool eglBindAPI(int api);
        [DllImport(Library)] private static extern bool eglChooseConfig(IntPtr display, int[] attribs, IntPtr[] configs, int size, out int count);
        [DllImport(Library)] private static extern IntPtr eglCreateContext(IntPtr display, IntPtr config, IntPtr shareContext, int[] attribs);
        [DllImport(Library)] private static extern IntPtr eglCreatePbufferSurface(IntPtr display, IntPtr config, int[] attribs);
        [DllImport(Library)] private static extern bool eglMakeCurrent(IntPtr display, IntPtr draw, IntPtr read, IntPtr context);
        [DllImport(Library)] private static extern bool eglDestroyContext(IntPtr display, IntPtr context);
        [DllImport(Library)] private static extern bool eglDestroySurface(IntPtr display, IntPtr surface);
        [DllImport(Library)] private static extern int eglGetError();

        private readonly IntPtr _display;
        private readonly IntPtr _context;
        /// <summary>
        /// Stays IntPtr.Zero when the context can be current without a surface; MakeCurrent then
        /// passes zero for draw and read.
        /// </summary>
        private readonly IntPtr _surface;

        public EglContext()
        {
            _display = OpenDisplay();
            // eglCreateContext makes a context for the API bound on the calling thread, so this
            // must come first; otherwise EGL defaults to OpenGL ES.
            if (!eglBindAPI(EGL_OPENGL_API))
                throw Error("eglBindAPI");
            // Configs that support pbuffers are tried first, because a pbuffer may be needed
            // below. A surface type of 0 requires no surface bits, so any RGBA8 OpenGL config
            // matches.
            var config = ChooseConfig(_display, EGL_PBUFFER_BIT) ?? ChooseConfig(_display, 0) ?? throw Error("eglChooseConfig");
            _context = eglCreateContext(_display, config, IntPtr.Zero,
                [EGL_CONTEXT_MAJOR_VERSION, 3, EGL_CONTEXT_MINOR_VERSION, 3,
                 EGL_CONTEXT_OPENGL_PROFILE_MASK, EGL_CONTEXT_OPENGL_CORE_PROFILE_BIT, EGL_NONE]);
            if (_context == IntPtr.Zero)
                throw Error("eglCreateContext");
            // Without EGL_KHR_surfaceless_context a 1x1 pbuffer is bound; drawing goes to frame buffers.
            if (!eglMakeCurrent(_display, IntPtr.Zero, IntPtr.Zero, _context))
            {
                // The pbuffer uses the context's own config so the two can be current together. If
                // the fallback config lacks pbuffer support, this create may fail and the
                // constructor throws.
                _surface = eglCreatePbufferSurface(_display, config, [EGL_WIDTH, 1, EGL_HEIGHT, 1, EGL_NONE]);
                if (_surface == IntPtr.Zero || !eglMakeCurrent(_display, _surface, _surface, _context))
                    throw Error("eglMakeCurrent");
            }
            // A context can be current on only one thread at a time, so it is released here rather
            // than left on the constructing thread.
            ReleaseCurrent();
        }

        public IntPtr GetProcAddress(string name) => eglGetProcAddress(name);

        public void MakeCurrent()
        {
            if (!eglMakeCurrent(_display, _surface, _surface, _context))
                throw Error("eglMakeCurrent");
        }

        /// <summary>
        /// The result is ignored; releasing is best effort both after construction and in Dispose.
        /// </summary>
        public void ReleaseCurrent() => eglMakeCurrent(_display, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

        public void Dispose()
        {
            // Released first so the surface and context are not current when they are destroyed.
            ReleaseCurrent();
            if (_surface != IntPtr.Zero)
                eglDestroySurface(_display, _surface);
            // The display is the process's one display, shared by every other context: it stays
            // initialized (terminating it pulls it from under the contexts of other GL services).
            eglDestroyContext(_display, _context);
        }

        private static IntPtr OpenDisplay()
        {
            // Mesa's surfaceless platform needs no window system. Where it is missing, no display
            // comes back or initialization fails, and the default display is tried next.
            var display = eglGetPlatformDisplay(EGL_PLATFORM_SURFACELESS_MESA, IntPtr.Zero, [EGL_NONE]);
            if (display != IntPtr.Zero && eglInitialize(display, out _, out _))
                return display;
            display = eglGetDisplay(IntPtr.Zero);
            if (display != IntPtr.Zero && eglInitialize(display, out _, out _))
                return display;
            throw Error("eglInitialize");
        }

        /// <summary>
        /// Asks for at most one config and returns null instead of throwing, so the constructor can
        /// retry with a looser surface type.
        /// </summary>
        private static IntPtr? ChooseConfig(IntPtr display, int surfaceType)
        {
            var configs = new IntPtr[1];
            var ok = eglChooseConfig(display,
                [EGL_SURFACE_TYPE, surfaceType, EGL_RENDERABLE_TYPE, EGL_OPENGL_BIT,
                 EGL_RED_SIZE, 8, EGL_GREEN_SIZE, 8, EGL_BLUE_SIZE, 8, EGL_ALPHA_SIZE, 8, EGL_NONE],
                configs, 1, out var count);
            // The call can succeed yet match nothing (count 0), so both are checked.
            return ok && count > 0 ? configs[0] : null;
        }

        /// <summary>
        /// Called straight after the failing call, so eglGetError reports that call's error,
        /// printed as four hex digits.
        /// </summary>
        private static Exception Error(string call) =>
            new InvalidOperationException($"Could not make an OpenGL context: {call} failed (EGL error 0x{eglGetError():X4}).");
    }
}
