/*
 * Holds version and environment facts about the running program. The default constructor reads the
 * version strings from the entry and executing assemblies and starts the update fields empty.
 * Screen size and OS text come from property initializers. The second constructor sets only the
 * two values marked for saving.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace AlbeDor.Model
{
    public class ApplicationInfo : ISaveLoad
    {
        public ApplicationInfo()
        {
            // New instances get the repository version this build uses. _currentRepositoryVersion
            // is an instance field initialized before the constructor body runs, so it is already
            // set here.
            RepositoryVersion = _currentRepositoryVersion;
            RunAfterClosePath = "";
            ActualVersion = "";
            DownloadFileUrl = "";

            GetAppVersion();
        }

        public ApplicationInfo(string applicationVersion, int repositoryVersion)
        {
            ApplicationVersion = applicationVersion;
            RepositoryVersion = repositoryVersion;
        }

        [SaveLoad]
        public string ApplicationVersion { get; private set; }

        public string VersionForDisplay { get; set; }

        /// <summary>
        /// Команда в формате: [Application] [LoadFilePath] - команда и параметры запуска,
        /// сохраняется при перезапуске приложения из обновлений, чо бы затем продолжить работу.
        /// </summary>
        public string RunAfterClosePath { get; set; }

        private int _currentRepositoryVersion = int.Parse("100");

        [SaveLoad]
        public int RepositoryVersion { get; set; }

        public string Resolution { get; private set; } = 
            $"{SystemParameters.PrimaryScreenWidth}x{SystemParameters.PrimaryScreenHeight}";
        public string OSVersion { get; private set; } = 
            System.Environment.OSVersion.VersionString;

        public string ActualVersion { get; set; }

        public bool UpdateAvailable { get; set; }

        public string DownloadFileUrl { get; set; }

        #region Methods
        private void GetAppVersion()
        {
            ApplicationVersion =
                Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "0.0.0.0";

            // Reads the file version resource of the executing assembly, this model library. It
            // can differ from ApplicationVersion, which comes from the entry assembly.
            VersionForDisplay = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }

        public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
        }

        public void Save(string projectFolderPath)
        {
        }
        #endregion Methods
    }
}
