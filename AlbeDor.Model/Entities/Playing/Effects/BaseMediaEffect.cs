using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System;
using System.Collections.Generic;
using System.IO;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// Effect drawn from a media file (a picture or a video). Only the file name is kept; the file
    /// itself sits in the project's scenarios folder, which SetResourcesPath gives.
    /// </summary>
    public abstract class BaseMediaEffect : Effect
    {
        public event EventHandler FileNameChanged;

        private string _fileName = string.Empty;
        private string _resourcesPath = string.Empty;

        [SaveLoad]
        public string FileName
        {
            get => _fileName;
            set => SetAndRaise(ref _fileName, value ?? string.Empty, FileNameChanged, OnFileChanged);
        }

        /// <summary>
        /// The file in the resources folder; empty while there is no file name.
        /// </summary>
        public string FullFilePath => string.IsNullOrEmpty(_fileName) ? string.Empty : Path.Combine(_resourcesPath, _fileName);

        /// <summary>
        /// Set when another file was chosen, until the project is saved.
        /// </summary>
        public bool FileChanged { get; set; }

        public void SetResourcesPath(string resourcesPath)
        {
            resourcesPath ??= string.Empty;
            if (_resourcesPath == resourcesPath) return;
            _resourcesPath = resourcesPath;
            OnFileChanged();
        }

        /// <summary>
        /// Called when the file or its folder changes, so a cached picture is read again.
        /// </summary>
        protected abstract void OnFileChanged();

        /// <summary>
        /// Saving to another project folder (save as) takes the file along into that project's
        /// scenarios folder.
        /// </summary>
        public override void Save(string projectFolderPath)
        {
            var folder = LCFileManager.GetScenariosFolderPath(projectFolderPath);
            var source = FullFilePath;
            if (!string.IsNullOrEmpty(source) && File.Exists(source))
            {
                var target = Path.Combine(folder, _fileName);
                if (!string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                {
                    Directory.CreateDirectory(folder);
                    File.Copy(source, target, true);
                }
            }
            SetResourcesPath(folder);
            FileChanged = false;
            base.Save(projectFolderPath);
        }

        public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            base.Load(primitives, indexInPrimitives, projectFolderPath);
            SetResourcesPath(LCFileManager.GetScenariosFolderPath(projectFolderPath));
        }

        /// <summary>
        /// The BGR pixels of a picture, scaled to width x height where its size differs.
        /// </summary>
        protected static byte[,,] GetScaledPixels(Mat picture, int width, int height)
        {
            if (picture.Width == width && picture.Height == height)
            {
                return picture.GetData() as byte[,,];
            }
            using var resized = new Mat();
            CvInvoke.Resize(picture, resized, new System.Drawing.Size(width, height), 0, 0, Inter.Linear);
            return resized.GetData() as byte[,,];
        }

        protected void CopyMediaParams(BaseMediaEffect target)
        {
            target._fileName = _fileName;
            target._resourcesPath = _resourcesPath;
        }
    }
}
