using System.Collections.Generic;
using AlbeDor.ShaderEffects.Gl;
using AlbeDor.ShaderEffects.LCShaders;

namespace AlbeDor.ShaderEffects.ShaderManager
{
    /// <summary>
    /// The shaders that come with the application and the user's own shaders.
    /// </summary>
    public interface IShaderManager
    {
        IGraphicApi GraphicApi { get; set; }

        void SetUserShadersPaths(IEnumerable<string> paths);

        List<Shader> GetStandardShaders();

        List<Shader> GetCustomShaders();

        /// <summary>
        /// Writes the source into the first user shaders folder and returns the new file's path, or an
        /// empty string when it could not be written.
        /// </summary>
        string CopyToCustomShaders(string filename, string sourceCode);
    }
}
