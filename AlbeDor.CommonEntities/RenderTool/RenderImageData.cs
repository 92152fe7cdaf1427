using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace AlbeDor.CommonEntities.RenderTool
{
    /// <summary>
    /// Camera information saved in a JSON file
    /// </summary>
    public class RenderImageData
    {
        /// <summary>
        /// Camera list
        /// </summary>
        public List<CameraData> Cameras { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RenderImageData() : base()
        {
            // Starts as an empty list so that Save and Load work on a new instance.
            Cameras = new();
        }

        /// <summary>
        /// Save render image file
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <exception cref="ArgumentException">File path can't be null</exception>
        public void Save(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentException("filePath");
            File.WriteAllText(filePath, JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Load render image file
        /// </summary>
        /// <param name="fileName">File path</param>
        /// <returns>True if loaded</returns>
        public bool Load(string fileName)
        {
            // A missing file returns false. Invalid JSON throws.
            if (!File.Exists(fileName))
                return false;
            // Cameras are appended to the existing list, not replaced. Calling Load twice doubles
            // them.
            JsonConvert.PopulateObject(File.ReadAllText(fileName), this);
            return true;
        }
    }
}
