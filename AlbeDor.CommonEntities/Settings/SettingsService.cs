/*
 * Keeps one BaseSetting per SettingsType together with its file name, and moves each between
 * memory and an XML file in the folder its Location selects. Register stores a setting and fills
 * it from its file at once, and setting ProjectSettingsPath refills each Project setting from the
 * new folder. Registration, loading and saving run under one lock, so they never overlap, and a
 * successful write clears the setting's IsChanged.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Global;
using NLog;
using System.Xml;

namespace AlbeDor.CommonEntities
{
    /// <summary>
    /// The settings service of the programs. Each registered setting is saved as "{name}.xml":
    /// SettingsLocation.Application in ApplicationSettingsPath, SettingsLocation.Project in
    /// ProjectSettingsPath; SettingsLocation.Local settings live only in memory.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A second Register with the same type replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<SettingsType, Entry> _settings = new Dictionary<SettingsType, Entry>();
        private readonly object _lock = new object();
        private string _projectSettingsPath;

        /// <summary>
        /// Name is the file name without its .xml extension.
        /// </summary>
        private sealed class Entry
        {
            public BaseSetting Setting;
            public string Name;
        }

        /// <summary>
        /// The program's settings folder, under the user's folder of the program.
        /// </summary>
        public string ApplicationSettingsPath { get; set; } =
            LCFileManager.GetSettingsFolderPath(LCFileManager.ApplicationDataFolderPath);

        public string ProjectSettingsPath
        {
            get => _projectSettingsPath;
            set
            {
                lock (_lock)
                {
                    // Stored before the reload so that GetFolder already returns the new path. A
                    // null or empty path reloads nothing, and a Project setting with no file in
                    // the new folder keeps its current values rather than going back to defaults.
                    _projectSettingsPath = value;
                    foreach (var entry in _settings.Values.Where(x => x.Setting.Location == SettingsLocation.Project))
                        Load(entry);
                }
            }
        }

        public void Register(SettingsType type, BaseSetting setting, string name)
        {
            if (setting == null)
                throw new ArgumentNullException(nameof(setting));

            lock (_lock)
            {
                var entry = new Entry { Setting = setting, Name = name };
                _settings[type] = entry;
                // Runs under the lock, so the setting holds its file's values before Register
                // returns. A Project setting registered while ProjectSettingsPath is still unset
                // is filled later by that setter.
                Load(entry);
            }
        }

        public bool IsRegister(SettingsType type)
        {
            lock (_lock)
                return _settings.ContainsKey(type);
        }

        public BaseSetting GetSettings(SettingsType type)
        {
            lock (_lock)
                return _settings.TryGetValue(type, out var entry) ? entry.Setting : null;
        }

        public void Save(SettingsType type)
        {
            lock (_lock)
            {
                // An unregistered type is ignored.
                if (_settings.TryGetValue(type, out var entry))
                    Save(entry, GetFolder(entry.Setting.Location));
            }
        }

        public void SaveAs(SettingsLocation location, string folderPath)
        {
            lock (_lock)
            {
                // Writes into folderPath rather than the settings' own folder, leaves
                // ProjectSettingsPath unchanged and marks the written settings unchanged.
                foreach (var entry in _settings.Values.Where(x => x.Setting.Location == location))
                    Save(entry, folderPath);
            }
        }

        public void ResetAllProjectSettings()
        {
            lock (_lock)
            {
                // Resets values in memory only; nothing reaches disk until Save.
                foreach (var entry in _settings.Values.Where(x => x.Setting.Location == SettingsLocation.Project))
                    entry.Setting.ToDefault();
            }
        }

        public void SetAllSettingsAsUnchanged()
        {
            lock (_lock)
            {
                // Clears the flags without writing; Save writes regardless of IsChanged.
                foreach (var entry in _settings.Values)
                    entry.Setting.IsChanged = false;
            }
        }

        private string GetFolder(SettingsLocation location)
        {
            // Local and any other value give null, which Load and Save take as nothing to do.
            return location switch
            {
                SettingsLocation.Application => ApplicationSettingsPath,
                SettingsLocation.Project => ProjectSettingsPath,
                _ => null
            };
        }

        /// <summary>
        /// For example, folder Settings and name Grid give Settings\Grid.xml on Windows.
        /// </summary>
        private static string GetFilePath(string folder, Entry entry) => Path.Combine(folder, $"{entry.Name}.xml");

        /// <summary>
        /// A missing file leaves the setting as it is; an unreadable one is logged and skipped.
        /// </summary>
        private void Load(Entry entry)
        {
            var folder = GetFolder(entry.Setting.Location);
            if (string.IsNullOrEmpty(folder))
                return;

            var filePath = GetFilePath(folder, entry);
            if (!File.Exists(filePath))
                return;

            try
            {
                var doc = new XmlDocument();
                doc.Load(filePath);
                // Reading sets parameter values, which can raise SettingChanged while the file is
                // read.
                entry.Setting.Load(doc);
                // What was just read matches its file.
                entry.Setting.IsChanged = false;
            }
            catch (Exception e)
            {
                // If reading stops part way, the parameters read before the failure keep their new
                // values and IsChanged is not cleared.
                Logger.Error(e, $"Settings file {filePath} could not be read");
            }
        }

        /// <summary>
        /// With no folder (a Local setting, or no project path yet) nothing is written.
        /// </summary>
        private static void Save(Entry entry, string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return;

            // Creates any missing folders and overwrites an existing file. An exception from the
            // write reaches the caller and leaves IsChanged as it was.
            Directory.CreateDirectory(folder);
            entry.Setting.ToXmlDocument().Save(GetFilePath(folder, entry));
            entry.Setting.IsChanged = false;
        }
    }
}
