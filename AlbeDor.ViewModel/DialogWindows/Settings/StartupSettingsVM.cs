/*
 * Edits whether the application starts with Windows, and the command-line options it starts with,
 * through the current user's Run registry key. The constructor opens that key for writing, reads
 * the saved command parameters, and treats startup as on only when a value under the application
 * name exists and the entry assembly location is known. The property setters change only in-memory
 * state, and SaveSettings writes or removes the Run value. If reading the parameters throws,
 * defaults are used and SaveSettings runs at once with startup off, which removes any existing Run
 * value.
 */
using System.IO;
using System.Reflection;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.ParamVM;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Global;
using Microsoft.Win32;
using AlbeDor.UI.Strings;
using AlbeDor.Model;
using System.Windows.Input;
using System.Windows.Forms;
using Helper = AlbeDor.Global.Helper;



namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class StartupSettingsVM : Notifier
    {
        private readonly RegistryKey _rkApp;
        private readonly CommandParameters _cmdParameters;
        private readonly ApplicationSettings _applicationSettings;
        private bool _runOnWindowsStartup;

        public StartupSettingsVM(ApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
            // OpenSubKey returns null when the key does not exist, which the null-conditional read
            // below accounts for.
            _rkApp = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            var exe = Assembly.GetEntryAssembly()?.Location;
            try
            {
                _cmdParameters = CommandParameters.CreateFromReg();
                if (_rkApp?.GetValue(Helper.ApplicationName) != null && !string.IsNullOrEmpty(exe))
                {
                    _runOnWindowsStartup = true;
                }
            }
            catch
            {
                _cmdParameters = CommandParameters.Default();
                _runOnWindowsStartup = false;
                SaveSettings();
            }
        }

        /// <summary>
        /// A new RelayCommand is created each time the property is read.
        /// </summary>
        public ICommand SelectProjectPathCommand => new RelayCommand(_ => SelectProjectFile());

        public ICommand ClearProjectPathCommand => new RelayCommand(_ => ClearProjectPath());

        /// <summary>
        /// The setter always notifies and does not touch the registry; the change takes effect only
        /// when SaveSettings is called.
        /// </summary>
        public bool RunAppOnWindowsStartup 
        {
            get => _runOnWindowsStartup;
            set
            {
                _runOnWindowsStartup = value;
                NotifyPropertyChanged(nameof(RunAppOnWindowsStartup));
            }
        }

        /// <summary>
        /// This setter and the next two write straight into the command parameters, so their values
        /// become part of the Run value text written by SaveSettings.
        /// </summary>
        public bool RunScheduler
        {
            get => _cmdParameters.RunScheduler;
            set
            {
                _cmdParameters.RunScheduler = value;
                NotifyPropertyChanged(nameof(RunScheduler));
            }
        }

        public int RunTimeout
        {
            get => _cmdParameters.AppStartTimeout;
            set
            {
                _cmdParameters.AppStartTimeout = value;
                NotifyPropertyChanged(nameof(RunTimeout));
            }
        }

        public string LoadFilePath
        {
            get => _cmdParameters.LoadFilePath;
            set
            {
                _cmdParameters.LoadFilePath = value;
                NotifyPropertyChanged(nameof(LoadFilePath));
            }
        }

        public void SaveSettings()
        {
            if (RunAppOnWindowsStartup)
            {
                var exe = Assembly.GetEntryAssembly()?.Location;
                if (string.IsNullOrEmpty(exe)) {return;}
                // Swaps the file extension for .exe in the same folder, so an entry assembly at
                // Dir\App.dll registers Dir\App.exe.
                exe = Path.Combine(Path.GetDirectoryName(exe), Path.GetFileNameWithoutExtension(exe) + ".exe");
                // The Run value is the quoted executable path followed by a space and the string
                // form of the command parameters.
                _rkApp.SetValue(Helper.ApplicationName, $"\"{exe}\" {_cmdParameters}");
            }
            else
            {
                // Passing false means no exception is thrown when the value is already absent.
                _rkApp.DeleteValue(Helper.ApplicationName, false);
            }
        }

        private void SelectProjectFile()
        {
            var defaultPath = string.IsNullOrEmpty(LoadFilePath) ? _applicationSettings.LastOpenedProjectFolderPath : LoadFilePath;

            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

            dialog.Filter = Resources.FileDialog_project_filter;
            dialog.InitialDirectory = LCFileManager.DefaultProjectsPath;

            // Only a confirmed selection changes LoadFilePath; cancelling leaves it as it was.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                var selectedFilePath = dialog.FileName;
                OnSetProjectFile(selectedFilePath);
            }
        }

        private void OnSetProjectFile(string filePath)
        {
            LoadFilePath = filePath;
        }

        private void ClearProjectPath()
        {
            // Sets an empty string rather than null, and the setter raises the change
            // notification.
            LoadFilePath = string.Empty;
        }
    }
}
