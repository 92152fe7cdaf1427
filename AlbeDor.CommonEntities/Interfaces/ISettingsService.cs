using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Settings;

namespace AlbeDor.CommonEntities.Interfaces
{
    /// <summary>
    /// Keeps the program's settings groups by SettingsType and saves each as an XML file named
    /// after it: application settings in the program's settings folder, project settings in
    /// ProjectSettingsPath.
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// The current project's settings folder. Setting it reloads the project settings already
        /// registered from the files found there.
        /// </summary>
        string ProjectSettingsPath { get; set; }

        /// <summary>
        /// Registers the setting under the type, replacing one registered before, and loads its
        /// file when there is one.
        /// </summary>
        void Register(SettingsType type, BaseSetting setting, string name);

        bool IsRegister(SettingsType type);

        /// <summary>
        /// Null for a type that was never registered.
        /// </summary>
        BaseSetting GetSettings(SettingsType type);

        void Save(SettingsType type);

        /// <summary>
        /// Saves every setting kept at the location into the folder.
        /// </summary>
        void SaveAs(SettingsLocation location, string folderPath);

        void ResetAllProjectSettings();

        void SetAllSettingsAsUnchanged();
    }
}
