using System;
using System.IO;

namespace AlbeDor.ShaderEditor.Services.Utils
{
    public static class SpecialFolders
    {
        private const string SSettingsFilename = "settings.json";
        private const string SLayoutFilename = "layout.json";
        /// <summary>
        /// Relative folder under the per-user application data folder, joined with a forward slash.
        /// </summary>
        private const string SSettingsFilepath = "Talneto/ShaderEditor";

        /// <summary>
        /// File Path to User Settings 
        /// </summary>
        public static string SettingsFilename =>
            Path.Combine(SettingsPath, SSettingsFilename);

        /// <summary>
        /// File Path to User Settings folder
        /// </summary>
        public static string SettingsPath =>
            Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                SSettingsFilepath);

        /// <summary>
        /// File Path to User layout
        /// </summary>
        public static string LayoutFilename =>
            Path.Combine(SettingsPath, SLayoutFilename);

        /// <summary>
        /// Runs once on first use of the class, so the settings folder exists before any file path
        /// is used.
        /// </summary>
        static SpecialFolders()
        {
            Directory.CreateDirectory(SettingsPath);
        }
    }
}
