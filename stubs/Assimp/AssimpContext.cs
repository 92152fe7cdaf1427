// Stand-in for the AssimpNet library (its native Assimp is not served by any registry): a small reader
// of Wavefront OBJ models with MTL colours, written from this project's callers and the OBJ/MTL formats.
namespace Assimp
{
    /// <summary>
    /// Imports Wavefront OBJ models; any other format raises AssimpException, as Assimp does for a
    /// file none of its readers takes.
    /// </summary>
    public class AssimpContext : IDisposable
    {
        private const string ObjFormat = "obj";
        private readonly Dictionary<string, PropertyConfig> _configs = new Dictionary<string, PropertyConfig>();

        public void SetConfig(PropertyConfig config)
        {
            _configs[config.Name] = config;
        }

        public Scene ImportFile(string file, PostProcessSteps postProcessFlags)
        {
            if (!File.Exists(file))
            {
                throw new AssimpException($"Error importing file: Unable to open file \"{file}\".");
            }
            if (!string.Equals(Path.GetExtension(file).TrimStart('.'), ObjFormat, StringComparison.OrdinalIgnoreCase))
            {
                throw new AssimpException($"Error importing file: No suitable reader found for the file format of file \"{file}\".");
            }
            var text = File.ReadAllText(file);
            return new ObjReader(Path.GetDirectoryName(Path.GetFullPath(file))).Read(text, Path.GetFileName(file), postProcessFlags, GetSmoothingAngle());
        }

        public Scene ImportFileFromStream(Stream stream, string formatHint = null)
        {
            return ImportFileFromStream(stream, PostProcessSteps.None, formatHint);
        }

        /// <summary>
        /// Unless the hint is obj the content decides the format, as Assimp does for an extension none
        /// of its readers takes. Material libraries cannot be found from a stream, so its meshes get
        /// the default material.
        /// </summary>
        public Scene ImportFileFromStream(Stream stream, PostProcessSteps postProcessFlags, string formatHint = null)
        {
            string text;
            using (var reader = new StreamReader(stream, leaveOpen: true))
            {
                text = reader.ReadToEnd();
            }
            var hint = formatHint?.TrimStart('.');
            bool isObj = string.Equals(hint, ObjFormat, StringComparison.OrdinalIgnoreCase) || ObjReader.LooksLikeObj(text);
            if (!isObj)
            {
                throw new AssimpException("Error importing file: No suitable reader found for the file format of file \"$$$___magic___$$$." + hint + "\".");
            }
            return new ObjReader(null).Read(text, "$$$___magic___$$$." + ObjFormat, postProcessFlags, GetSmoothingAngle());
        }

        private float GetSmoothingAngle()
        {
            return _configs.TryGetValue(NormalSmoothingAngleConfig.NormalSmoothingAngleConfigName, out var config)
                ? ((NormalSmoothingAngleConfig)config).Value
                : 175f;
        }

        public void Dispose()
        {
            _configs.Clear();
        }
    }
}
