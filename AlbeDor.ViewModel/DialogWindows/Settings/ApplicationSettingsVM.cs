/*
 * Exposes application-wide settings to the settings dialog, reading and writing each value
 * straight through the ApplicationSettings object that the base class loaded by settings type.
 * Language and acrylic-window changes are stored and then followed by an information box asking
 * for a restart. A new log level is pushed into the running NLog configuration at once. The
 * projects folder path can be typed or picked through a folder browser. The lookup dictionaries
 * for language and log level are built once in the constructor.
 */
using NLog;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Input;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Settings;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using NLog.Config;
using DialogResult = System.Windows.Forms.DialogResult;

namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class ApplicationSettingsVM : BaseSettingsVM
    {
        /// <summary>
        /// Typed view of the settings object the base class loaded; the settings properties below
        /// read and write through it.
        /// </summary>
        private readonly ApplicationSettings _appSet;
        private readonly IInteractionService _interactionService;
        private System.Globalization.CultureInfo _selectedLocale;
        /// <summary>
        /// Cached copy of the acrylic flag that the setter uses to detect a change, while the
        /// getter reads the stored setting instead.
        /// </summary>
        private bool _isAcrylicWindow;

        /// <summary>
        /// Language choices for the view, keyed by culture with a display name; the constructor
        /// fills it with two entries.
        /// </summary>
        public System.Collections.Generic.Dictionary<System.Globalization.CultureInfo, string> Locales { get; }

        public System.Collections.Generic.Dictionary<CommonEntities.Enums.LogLevelEnum, string> LogLevels { get; }

        public CultureInfo SelectedLocale
        {
            get => _selectedLocale;
            set
            {
                if (Equals(_selectedLocale, value)) return;
                
                _selectedLocale = value;
                // Only the culture name, such as "ru", is stored, and value must be non-null
                // because its Name is read here.
                _appSet.SelectedLocale.Value = value.Name;
                _interactionService.ShowInformationBox(Resources.RestartAppSettingsMsg, Resources.ApplicationName);
            }
        }

        public LogLevelEnum SelectedLogLevel
        {
            get => (LogLevelEnum)_appSet.SelectedLogLevel.Value;
            set
            {
                if (_appSet.SelectedLogLevel.Value.Equals(value)) return;

                _appSet.SelectedLogLevel.Value = value;
                var config = LogManager.Configuration;
                // The enum value becomes an NLog ordinal through its integer value, so
                // LogLevelEnum members have to line up with NLog's ordinal order.
                LogLevel lvl = LogLevel.FromOrdinal(Convert.ToInt32(_appSet.SelectedLogLevel.Value));
                foreach (var rule in config.LoggingRules)
                {
                    // Each rule is opened for the range from the chosen level through Fatal, so
                    // levels below the chosen one are dropped by every rule of the current
                    // configuration.
                    rule.SetLoggingLevels(lvl, LogLevel.Fatal);
                }
                // Without this call, loggers that already exist keep the levels they had before
                // the rules changed.
                LogManager.ReconfigExistingLoggers();
                NotifyPropertyChanged();
            }
        }

        public bool IsShowAutoSave => Global.Helper.IsAlbeDor;
        
        public bool IsAcrylicWindow
        {
            get => _appSet.IsAcrylicWindow.Value;
            set
            {
                if (_isAcrylicWindow == value)
                {
                    return;
                }
                _isAcrylicWindow = value;
                _appSet.IsAcrylicWindow.Value = value;
                _interactionService.ShowInformationBox(Resources.RestartAppSettingsMsg, Resources.ApplicationName);
                NotifyPropertyChanged();
            }
        }

        public int AutoSavePeriod
        {
            // The stored value is 60 times the shown one and integer division truncates, so a
            // stored 90 reads back as 1 and a shown 5 is saved as 300.
            get => _appSet.AutoSavePeriod.Value / 60;
            set
            {
                // There is no equality check, so every assignment raises the change notification.
                _appSet.AutoSavePeriod.Value = value * 60;
                NotifyPropertyChanged();
            }
        }
        
        public string? ProjectsFolderPath
        {
            // Reads through an explicit cast of the setting object rather than through its Value,
            // unlike the other properties.
            get => (string)_appSet.ProjectsFolderPath;
            set
            {
                _appSet.ProjectsFolderPath.Value = value;
                NotifyPropertyChanged();
            }
        }

        public bool IdleMode
        {
            get => _appSet.IdleMode.Value;
            set
            {
                _appSet.IdleMode.Value = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsScheduleLock
        {
            get => _appSet.IsScheduleLock.Value;
            set
            {
                _appSet.IsScheduleLock.Value = value;
                NotifyPropertyChanged();
            }
        }

        public ApplicationSettingsVM(SettingsType type, ISettingsService settingsService, IInteractionService interactionService) : base(type, settingsService)
        {
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            Locales = new System.Collections.Generic.Dictionary<CultureInfo, string>();
            var en = new CultureInfo("en");
            Locales.Add(en, Resources.English);
            var ru = new CultureInfo("ru");
            Locales.Add(ru, Resources.Russian);

            // The base constructor has already fetched _settings for the given type, so this cast
            // only narrows it.
            _appSet = _settings as ApplicationSettings;
            // With no stored locale name, _selectedLocale stays null.
            if (_appSet != null && !string.IsNullOrEmpty(_appSet.SelectedLocale.Value))
            {
                _selectedLocale = new CultureInfo(_appSet.SelectedLocale.Value); 
            }
            
            _isAcrylicWindow = _appSet.IsAcrylicWindow.Value;
            LogLevels = new System.Collections.Generic.Dictionary<CommonEntities.Enums.LogLevelEnum, string>();
            LogLevels.Add(LogLevelEnum.Error, Resources.LoggingError);
            LogLevels.Add(LogLevelEnum.Trace, Resources.LoggingTrace);
            LogLevels.Add(LogLevelEnum.Disabled, Resources.LoggingOff);
        }
        
        /// <summary>
        /// A new RelayCommand is built on every read of this property.
        /// </summary>
        public ICommand SelectProjectsFolderPathCommand => new RelayCommand(_ =>
        {
            SelectProjectsFolderPath();
        });

        private void SelectProjectsFolderPath()
        {
            using (var folderBrowserDlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDlg.InitialDirectory = ProjectsFolderPath;
                // Assigning through the property rather than the setting raises the change
                // notification, and cancelling the dialog leaves the path as it was.
                if (folderBrowserDlg.ShowDialog() == DialogResult.OK)
                {
                    ProjectsFolderPath = folderBrowserDlg.SelectedPath;
                }
            }
        }
    }
}
