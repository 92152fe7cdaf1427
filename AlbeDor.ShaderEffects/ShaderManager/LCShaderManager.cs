/*
 * Finds shader sources in two places, embedded resources of this assembly and files in user
 * folders, and turns each one into a Shader through Shader.CreateShader with the current
 * GraphicApi. Any source that reports a compile error is dropped from the result. Until
 * SetUserShadersPaths is called, no folder is known, so the custom list is empty and a copy writes
 * nothing; CopyToCustomShaders writes only into the first folder given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AlbeDor.ShaderEffects.Gl;
using AlbeDor.ShaderEffects.LCShaders;

namespace AlbeDor.ShaderEffects.ShaderManager
{
    /// <summary>
    /// Standard shaders are the .frag files embedded in this assembly (Shaders folder); custom shaders
    /// are the .frag and .glsl files in the user's shader folders. Every call reads and compiles
    /// them anew.
    /// </summary>
    public class LCShaderManager : IShaderManager
    {
        private static readonly string[] ShaderExtensions = [".frag", ".glsl"];
        /// <summary>
        /// Holds its own list built from the sequence given, so later changes to the caller's
        /// collection are not seen.
        /// </summary>
        private List<string> _userShadersPaths = [];

        public IGraphicApi GraphicApi { get; set; }

        public LCShaderManager(IGraphicApi graphicApi)
        {
            GraphicApi = graphicApi;
        }

        public void SetUserShadersPaths(IEnumerable<string> paths)
        {
            _userShadersPaths = paths.ToList();
        }

        public List<Shader> GetStandardShaders()
        {
            var assembly = typeof(LCShaderManager).Assembly;
            var shaders = new List<Shader>();
            // Sorting the names keeps the order of the list the same between calls.
            foreach (var resource in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".frag", StringComparison.OrdinalIgnoreCase)).Order())
            {
                using var stream = assembly.GetManifestResourceStream(resource)!;
                var shader = Shader.CreateShader(resource, stream, GraphicApi, out var errors);
                // A shader that fails to compile is still created but left out here.
                if (errors.Count == 0)
                    shaders.Add(shader);
            }
            return shaders;
        }

        public List<Shader> GetCustomShaders()
        {
            var shaders = new List<Shader>();
            // Folders that do not exist are skipped; only files directly in each folder are read,
            // sorted by path.
            foreach (var path in _userShadersPaths.Where(Directory.Exists))
            {
                foreach (var file in Directory.EnumerateFiles(path).Where(IsShaderFile).Order())
                {
                    using var stream = File.OpenRead(file);
                    var shader = Shader.CreateShader(file, stream, GraphicApi, out var errors);
                    if (errors.Count == 0)
                        shaders.Add(shader);
                }
            }
            return shaders;
        }

        public string CopyToCustomShaders(string filename, string sourceCode)
        {
            var folder = _userShadersPaths.FirstOrDefault();
            if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(sourceCode))
                return string.Empty;
            try
            {
                Directory.CreateDirectory(folder);
                var name = Path.GetFileNameWithoutExtension(filename);
                var target = Path.Combine(folder, name + ".frag");
                // For example, Wave.glsl with Wave.frag and Wave_1.frag already present is written
                // as Wave_2.frag; the extension always becomes .frag.
                for (var i = 1; File.Exists(target); i++)
                {
                    target = Path.Combine(folder, $"{name}_{i}.frag");
                }
                File.WriteAllText(target, sourceCode);
                return target;
            }
            catch (Exception)
            {
                // Any failure to create the folder or write the file gives an empty path, the same
                // result as having no folder.
                return string.Empty;
            }
        }

        private static bool IsShaderFile(string file) =>
            ShaderExtensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase);
    }
}
