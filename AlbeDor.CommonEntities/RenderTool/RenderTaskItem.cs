using Newtonsoft.Json;
using System;
using System.IO;

namespace AlbeDor.CommonEntities.RenderTool
{
    /// <summary>
    /// RenderTaskItem
    /// </summary>
    public class RenderTaskItem
    {
        /// <summary>
        /// Render variant
        /// </summary>
        public RenderVariant Variant { get; set; }

        /// <summary>
        /// Data file path
        /// </summary>
        public string DataFilePath { get; set; }

        /// <summary>
        /// Save task
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <exception cref="ArgumentException">File path can't be null</exception>
        public void Save(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentException("filePath");
            File.WriteAllText(filePath, JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Load task
        /// </summary>
        /// <param name="fileName">File path</param>
        /// <returns>True if loaded</returns>
        public bool Load(string fileName)
        {
            // A missing file returns false. Invalid JSON throws.
            if (!File.Exists(fileName))
                return false;
            // Only properties present in the JSON are overwritten. Any others keep their current
            // values.
            JsonConvert.PopulateObject(File.ReadAllText(fileName), this);
            return true;
        }
    }
}
