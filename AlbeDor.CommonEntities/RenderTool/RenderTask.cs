using System;
using System.Collections.Generic;

namespace AlbeDor.CommonEntities.RenderTool
{
    /// <summary>
    /// RenderTask
    /// </summary>
    public class RenderTask
    {
        /// <summary>
        /// Alternate constructor
        /// </summary>
        /// <param name="taskPath">Task path</param>
        public RenderTask(string taskPath) : base()
        {
            Frames = new();
            Cameras = new();
            LightSources = new();
            // Runs last. A path without a valid GUID makes the constructor throw.
            GetTaskId(taskPath);
        }

        /// <summary>
        /// Project name
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// Full file name
        /// </summary>
        public string FullName { get; private set; }

        /// <summary>
        /// Path
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// True if renders default scene
        /// </summary>
        public bool IsRenderDefaultScene { get; set; }

        /// <summary>
        /// Frames count
        /// </summary>
        public int FramesCount { get; set; }

        /// <summary>
        /// Lamp count
        /// </summary>
        public int LampCount { get; set; }

        /// <summary>
        /// Is camera static
        /// </summary>
        public bool IsCameraStatic { get; set; }

        /// <summary>
        /// Frames per second
        /// </summary>
        public int FramePerSecond { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Task type
        /// </summary>
        public RenderTaskType Type { get; set; }

        /// <summary>
        /// Task state
        /// </summary>
        public RenderTaskState Status { get; set; }

        /// <summary>
        /// Frame list
        /// </summary>
        public List<Frame> Frames { get; set; }

        /// <summary>
        /// Camera list
        /// </summary>
        public List<Camera> Cameras { get; set; }

        /// <summary>
        /// Light source list
        /// </summary>
        public List<List<LightSource>> LightSources { get; set; }

        /// <summary>
        /// The file name is the part after the last backslash, and the GUID is the part after the
        /// last '!'. "C:\tasks\Hall!3f2504e0-4f89-11d3-9a0c-0305e82c3301" gives FullName
        /// "Hall!3f25…" and that Id. Forward slashes are not split. A name without '!' must itself
        /// be a GUID. Otherwise Guid.Parse throws FormatException.
        /// </summary>
        private void GetTaskId(string taskPath)
        {
            string[] partsPathString = taskPath.Split('\\');
            FullName = partsPathString[partsPathString.Length - 1];
            string[] taskIdParts = FullName.Split('!');
            Id = Guid.Parse(taskIdParts[taskIdParts.Length - 1]);
        }
    }
}
