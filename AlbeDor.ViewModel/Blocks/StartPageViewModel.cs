/*
 * Drives the start page: it offers New and Open menu buttons, lists recent projects read from
 * application settings, and shows details for the selected one. Activate reloads the list, keeping
 * only existing files and attaching preview image paths from each project's visualization folder.
 * Selecting a project fills the last-modified text and starts a background load of its descriptive
 * fields, cancelling the previous load through the shared token source. The commands open the
 * selection through the item's own command, remove one entry via the project manager, or clear the
 * whole stored list after a yes/no confirmation.
 */
using DevExpress.Utils.Extensions;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Global;
using AlbeDor.Model;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Settings;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using System.Windows;
using Helper = AlbeDor.Global.Helper;


namespace AlbeDor.ViewModel.Blocks
{
    /// <summary>
    /// It represents the main logic for the start page.
    /// </summary>
    public class StartPageViewModel : BlockVM
    {
        #region Event Handler
        /// <summary>
        /// Raised when a new file needs to be created. 
        /// </summary>
        public event EventHandler DoStartNewProject;

        /// <summary>
        /// Raised to show the selected file grid view into a window.
        /// </summary>
        public event EventHandler DoShowProjectGridWindow;
        #endregion

        #region Fields
        private readonly ISettingsService _settingsService;
        private readonly IProjectManager _projectManager;
        private readonly IInteractionService _interactionService;
        private RecentProjectItem _selectedProject;
        private bool _isProjectSelected;
        private string _lastModify;
        /// <summary>
        /// Replaced on each new selection after the old one is cancelled, so only the newest info
        /// load holds an uncancelled token.
        /// </summary>
        CancellationTokenSource _tokenSource;

        #region ctor
        public StartPageViewModel(ISettingsService settingsService, IProjectManager projectManager, IInteractionService interactionService)
        {
            // The settings service and project manager are required; a null value for either
            // throws ArgumentNullException.
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _projectManager = projectManager ?? throw new ArgumentNullException(nameof(projectManager));
            _interactionService = interactionService;
            RecentProjects = new ObservableCollection<RecentProjectItem>();
            List<ButtonVM> menuItems = [];

            // The New button is added only when the application name matches this exact string.
            // The Open button, which raises DoShowProjectGridWindow, is always present.
            if (Helper.ApplicationName == "AlbeDor")
                menuItems.Add(new ButtonVM(Resources.New, ToolbarIcons.NewProject, new Command(() => DoStartNewProject?.Invoke(this, EventArgs.Empty))));

            menuItems.Add(new ButtonVM(Resources.Menu_OpenWithDots, ToolbarIcons.OpenProject, new Command(() => DoShowProjectGridWindow?.Invoke(this, EventArgs.Empty))));
            MenuItems = menuItems;

            LastModify = string.Empty;
        }

        #endregion


        #endregion

        #region Properties

        public IEnumerable<ButtonVM> MenuItems { get; set; }

        public ObservableCollection<RecentProjectItem> RecentProjects { get; set; }

        public string LastModify { get => _lastModify; set { _lastModify = value; NotifyPropertyChanged(nameof(LastModify)); } }

        public RecentProjectItem SelectedProject
        {
            get => _selectedProject; set
            {
                // Reassigning the same item does nothing, so it neither restarts the info load nor
                // notifies.
                if (_selectedProject == value)
                    return;
                _selectedProject = value;

                if (value != null)
                {
                    LastModify = Resources.LastModified + ": " + value.LastModified;
                    IsProjectSelected = true;
                    // The new token source must exist before GetProjectInfo is called, because the
                    // background task reads _tokenSource.Token when it runs.
                    _tokenSource?.Cancel();
                    _tokenSource = new CancellationTokenSource();
                    GetProjectInfo(value);
                }
                else
                {
                    LastModify = null;
                    IsProjectSelected = false;
                }
                NotifyPropertyChanged(nameof(SelectedProject));
            }
        }

        public bool IsProjectSelected { get => _isProjectSelected; set { _isProjectSelected = value; NotifyPropertyChanged(nameof(IsProjectSelected)); } }

        #endregion

        #region Load logic
        /// <summary>
        /// Reloads from settings on each activation, then notifies so bindings pick up the refilled
        /// collection.
        /// </summary>
        protected override void Activate()
        {
            LoadRecentProjects();
            NotifyPropertyChanged(nameof(RecentProjects));
        }

        const string _searchPattern = "Preview*.png";
        private int _counter;

        private void LoadRecentProjects()
        {
            RecentProjects.Clear();
            var settings = _settingsService.GetSettings(SettingsType.Application) as ApplicationSettings;
            // A missing settings object or an empty recent list leaves the collection empty after
            // the Clear above.
            if (settings == null || !settings.Recent.Any())
                return;

            var recents = (List<string>)settings.Recent;
            // Walks from the last entry backwards and inserts each kept item at index 0, so the
            // displayed order matches the stored order.
            for (int i = recents.Count - 1; i >= 0; i--)
            {
                var filename = recents[i];
                // Empty names, files that no longer exist, and files with the .lcd extension
                // (compared ignoring case) are removed from the settings list. This method does
                // not save the settings.
                if (String.IsNullOrEmpty(filename) || !File.Exists(filename) || System.IO.Path.GetExtension(filename).Equals(".lcd", StringComparison.CurrentCultureIgnoreCase))
                {
                    settings.Recent.Remove(filename);
                    continue;
                }

                var name = Path.GetFileNameWithoutExtension(filename);
                // Preview images are the files matching Preview*.png in the visualization folder
                // beside the project. When none exist, Images gets one empty string, so it is
                // never an empty array.
                var imageFiles = Directory.GetFiles(LCFileManager.GetVisualizationFolderPath(Path.GetDirectoryName(filename)), _searchPattern);

                var item = new RecentProjectItem(this._projectManager)
                {
                    Name = name,
                    FullName = filename,
                    LastModified = File.GetLastWriteTime(filename).ToString("yyyy-MM-dd HH:mm:ss"),
                    Images = imageFiles.Length != 0 ? imageFiles : [string.Empty]
                };
                RecentProjects.Insert(0, item);
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each getter of these command properties returns a new RelayCommand instance.
        /// </summary>
        public ICommand OpenProjectCommand { get { return new RelayCommand(OpenProject); } }

        public ICommand DeleteProjectFromRecentProjects { get { return new RelayCommand(DeleteSelectedProjectFromRecent); } }
        public ICommand ClearRecentList { get { return new RelayCommand(ClearRecentProjects); } }

        private void ClearRecentProjects(object obj)
        {
            // Only a Yes answer clears the stored list, saves the application settings and empties
            // the displayed collection.
            var metroMessageResult = _interactionService.ShowMessageBox(Resources.ClearAllRecentProjects, Resources.ApplicationName, MessageWindowButtons.YesNo, MessageWindowIcons.Question);
            if (metroMessageResult == MessageWindowResult.Yes)
            {
                var settings = _settingsService.GetSettings(SettingsType.Application) as ApplicationSettings;
                settings.Recent.Value.Clear();
                _settingsService.Save(SettingsType.Application);
                RecentProjects.Clear();
            }
        }

        private void DeleteSelectedProjectFromRecent(object obj)
        {
            // Does nothing without a selection. The project manager removes the stored entry only
            // when settings exist and the list has entries, but the displayed item is removed
            // either way.
            if (_isProjectSelected)
            {
                var settings = _settingsService.GetSettings(SettingsType.Application) as ApplicationSettings;
                if (settings != null && settings.Recent.Any())
                {
                    this._projectManager.RemoveProjectFromRecentList(SelectedProject.FullName);
                }
                RecentProjects.RemoveAt(RecentProjects.IndexOf(SelectedProject));
            }
        }

        /// <summary>
        /// The year range ends at the current year, read on each access.
        /// </summary>
        public static string Copyright =>
            $"{Resources.VersionLabel} {LCApplication.Instance.ApplicationInfo.VersionForDisplay} © Copyright 2014-{DateTime.Now.Year} TALNETO"
            ;

        private void OpenProject(object obj)
        {
            if (_isProjectSelected)
            {
                // Opening is delegated to the selected item's own command, with this view model as
                // the parameter.
                SelectedProject.OpenProjectCommand.Execute(this);
            }
        }

        private void GetProjectInfo(RecentProjectItem recentProjectItem)
        {
            if (recentProjectItem == null) return;
            var file = recentProjectItem.FullName;

            // LoadProjectInfo runs on the thread pool. The continuation copies the four
            // descriptive fields only when the load ran to completion, so a cancelled or failed
            // load leaves the item as it was.
            Task.Factory.StartNew(() => this._projectManager.LoadProjectInfo(file, _tokenSource.Token).ContinueWith(t =>
            {
                if (t.Status == TaskStatus.RanToCompletion)
                {
                    var result = t.Result;
                    recentProjectItem.AssembledBy = result.AssembledBy;
                    recentProjectItem.Description = result.Description;
                    recentProjectItem.Customer = result.Customer;
                    recentProjectItem.ObjectAddress = result.ObjectAddress;
                }
            }));
        }
        #endregion

        #region WaitIndicator
        private void HideWaitIndicator()
        {
            // Closes every splash screen open through SplashScreenManager, not only the one
            // ShowWaitIndicator created.
            SplashScreenManager.CloseAll();
        }

        private void ShowWaitIndicator()
        {
            var waitIndicator = SplashScreenManager.CreateWaitIndicator();
            waitIndicator.ViewModel.Status = Resources.Loading;
            var mainWindow = _interactionService.GetView("MainWindow") as Window;
            // The indicator is centred on the view the interaction service returns for MainWindow,
            // and it blocks input to the whole application while shown.
            waitIndicator.Show(mainWindow, WindowStartupLocation.CenterOwner, true, InputBlockMode.WholeApplication, 700);
        }
        #endregion
    }
}
