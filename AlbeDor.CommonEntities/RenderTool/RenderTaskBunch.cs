using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace AlbeDor.CommonEntities.RenderTool
{
    /// <summary>
    /// RenderTaskBunch
    /// </summary>
    public class RenderTaskBunch
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RenderTaskBunch() : base()
        {
            // Starts as an empty list so that Save and Load work on a new instance.
            Tasks = new();
        }

        /// <summary>
        /// Task list
        /// </summary>
        public List<RenderTaskItem> Tasks { get; private set; }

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
            // Tasks are appended to the existing list, not replaced. Calling Load twice doubles
            // them.
            JsonConvert.PopulateObject(File.ReadAllText(fileName), this);
            return true;
        }
    }
}
