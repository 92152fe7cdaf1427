/*
 * Drives the updates dialog: it checks for a newer version, downloads it with progress and
 * cancellation, and starts installation through the updating service. Installing runs the
 * confirmation, then the download, then the install call, and it stops at any step that fails. The
 * cancel command trips the token source created for the running download. Progress and status go
 * into bindable properties whose setters notify only on a real change, and each caught failure is
 * shown as its exception message in StatusMessage. Command objects are created lazily once and
 * then reused.
 */
using System.Windows.Input;
using AlbeDor.Model.Services.ProjectManager;
using JetBrains.Annotations;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.Updating
{
    using Model.Services.Updating;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Global;
    using UI.Strings;

    public class UpdatingDialogViewModel : BaseDialogViewModel
    {
        private readonly IUpdatingService _updatingService;
        private readonly IInteractionService _interactionService;
        private readonly IProjectManager _projectManager;
        private readonly string _applicationName;
        private readonly string _currentVersion;

        /// <summary>
        /// This is null until the first download, and a new source is made for each download, so
        /// Cancel acts on the latest one.
        /// </summary>
        [CanBeNull] private CancellationTokenSource _cancellationTokenSource;
        private string _availableVersion;
        private int _progressPercentage;
        private string _statusMessage;
        private bool _hasUpdates;
        private bool _isDownloading;
        /// <summary>
        /// It is set on the first download and never cleared here, so it only tells whether a
        /// download has been started since the dialog was built.
        /// </summary>
        private bool _isNotFirstTime;
        private ICommand? _checkForUpdatesCommand;
        private ICommand? _installUpdatesCommand;
        private ICommand? _cancelUpdatesCommand;

        public bool IsNotFirstTime
        {
            get => _isNotFirstTime;
            set
            {
                if (_isNotFirstTime != value)
                {
                    _isNotFirstTime = value;
                    NotifyPropertyChanged(nameof(IsNotFirstTime));
                }
            }
        }

        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                    NotifyPropertyChanged(nameof(IsDownloading));
                }
            }
        }

        public string AvailableVersion
        {
            get => _availableVersion;
            set
            {
                if (_availableVersion != value)
                {
                    _availableVersion = value;
                    NotifyPropertyChanged(nameof(AvailableVersion));
                }
            }
        }

        public bool HasUpdates
        {
            get => _hasUpdates;
            set
            {
                if (_hasUpdates != value)
                {
                    _hasUpdates = value;
                    NotifyPropertyChanged(nameof(HasUpdates));
                }
            }
        }

        public int ProgressPercentage
        {
            get => _progressPercentage;
            set
            {
                if (value != _progressPercentage)
                {
                    _progressPercentage = value;
                    NotifyPropertyChanged(nameof(ProgressPercentage));
                }
            }
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                if (_statusMessage != value)
                {
                    _statusMessage = value;
                    NotifyPropertyChanged(nameof(StatusMessage));
                }
            }
        }

        public string ApplicationName => _applicationName;

        public string CurrentVersion => _currentVersion;

        public UpdatingDialogViewModel(IUpdatingService updatingService, IInteractionService interactionService, IProjectManager projectManager)
        {
            _applicationName = Helper.ApplicationName;
            _currentVersion = Model.LCApplication.Instance.ApplicationInfo.VersionForDisplay;
            _updatingService = updatingService;
            _interactionService = interactionService;
            _projectManager = projectManager;
            
            // The initial state comes from the service's cached results, and no check is run here.
            ProgressPercentage = 0;
            HasUpdates = _updatingService.HasUpdates;
            AvailableVersion = _updatingService.AvailableVersion;
        }


        public ICommand CheckForUpdatesCommand => _checkForUpdatesCommand ??= new RelayCommand(DoCheck);
        
        public ICommand InstallUpdatesCommand => _installUpdatesCommand ??= new RelayCommand(DoInstall);
        
        public ICommand CancelUpdatesCommand => _cancelUpdatesCommand ??= new RelayCommand(DoCancelUpdates);


        /// <summary>
        /// The method is async void, so the whole body sits in try/catch; an exception left
        /// uncaught here would not reach any caller.
        /// </summary>
        private async void DoCheck(object obj)
        {
            try
            {
                SetStatusMessage(Resources.Updates_Checking);
                HasUpdates = await _updatingService.CheckForUpdates();
                // When nothing is found, the version field shows the no-updates text instead of a
                // version.
                AvailableVersion = HasUpdates ? _updatingService.AvailableVersion : Resources.Updates_NoAvailable;
                if (HasUpdates)
                {
                    AvailableVersion = _updatingService.AvailableVersion;
                }
                SetStatusMessage(Resources.Updates_CheckComplete);
            }
            catch (Exception ex)
            {
                SetStatusMessage(ex);
            }
        }

        private async Task<bool> DoDownload(object obj)
        {
            // These flags are set before the first await, so the view shows the download state as
            // soon as the command runs.
            IsDownloading = true;
            ProgressPercentage = 0;
            IsNotFirstTime = true;
            var downloaded = false;
            
            try
            {
                SetStatusMessage(Resources.Updates_Downloading);
                // The source is stored in the field so that DoCancelUpdates can reach it while the
                // download is awaited.
                _cancellationTokenSource = new CancellationTokenSource();

                downloaded = await _updatingService.DownloadUpdates(OnDownloadProgress, _cancellationTokenSource.Token);
                // Forces 100 even if the last progress report was lower, so the bar always ends
                // full after a finished download.
                if (downloaded)
                {
                    ProgressPercentage = 100;
                    SetStatusMessage(Resources.Updates_Downloaded);
                }
                else
                {
                    // False means no checked update was there to download.
                    SetStatusMessage(Resources.Updates_NoAvailable);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported as its own status rather than as an error message.
                downloaded = false;
                SetStatusMessage(Resources.Updates_Cancelled);
            }
            catch (Exception ex)
            {
                // Any other failure leaves downloaded false, so DoInstall stops before installing.
                SetStatusMessage(ex);
            }
            // This line is reached after success and after either catch, so the downloading flag
            // is cleared on each of those paths.
            IsDownloading = false;
            
            return downloaded;
        }

        private async void DoInstall(object obj)
        {
            try
            {
                // Confirmation is asked only when a project is open and can be saved; with no open
                // project, the download starts without a prompt.
                if (_projectManager.CurrentProject != null && _projectManager.CanSaveProject)
                {
                    var result = _interactionService.ShowMessageBox(Resources.UpdateConfirmation,
                        Resources.Confirmation, MessageWindowButtons.YesNo, MessageWindowIcons.Question);
                    if (result != MessageWindowResult.Yes)
                    {
                        return;
                    }
                }
                
                // A false result covers no update, cancellation and error alike, and DoDownload
                // has already set the status for each case.
                var downloaded = await DoDownload(obj);
                if (downloaded == false)
                {
                    return;
                }
                
                SetStatusMessage(Resources.Updates_Installing);
                // The application name is passed as the only element of the array.
                _updatingService.InstallUpdates([Helper.ApplicationName]);
            }
            catch (Exception ex)
            {
                SetStatusMessage(ex);
            }
        }
        
        /// <summary>
        /// This does nothing before the first download, and cancelling a source whose download has
        /// already finished does not affect later downloads.
        /// </summary>
        private void DoCancelUpdates(object obj)
        {
            _cancellationTokenSource?.Cancel();
        }


        /// <summary>
        /// It is passed to the service as the progress callback: a report of, say, 42 moves the bar
        /// to 42, and a repeat of the same value raises no notification.
        /// </summary>
        private void OnDownloadProgress(int progress)
        {
            ProgressPercentage = progress;
        }

        /// <summary>
        /// Only the message text is shown, and the exception type and stack trace are dropped.
        /// </summary>
        private void SetStatusMessage(Exception ex)
        {
            SetStatusMessage(ex.Message);
        }

        private void SetStatusMessage(string message)
        {
            StatusMessage = message;
        }
    }
}
