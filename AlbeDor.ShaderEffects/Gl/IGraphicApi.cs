using System;
using AlbeDor.ShaderEffects.ShaderManager;
using Silk.NET.OpenGL;

namespace AlbeDor.ShaderEffects.Gl
{
    /// <summary>
    /// The graphics API the shaders are compiled and drawn with.
    /// </summary>
    public interface IGraphicApi
    {
        /// <summary>
        /// Makes the graphics context and hands this API to the shader manager.
        /// </summary>
        void InitGraphicApi(IShaderManager shaderManager);

        /// <summary>
        /// Runs GL work through the dispatcher with the context current.
        /// </summary>
        void Invoke(Action<GL> action);
    }
}
