/*
 * Runs a dialog that exports the current project to a file on a BackgroundWorker. The dialog
 * collects per-block and per-scenario choices, packs them into an ExportProjectArgument and hands
 * that to the exporter. The exporter's ProgressChanged events are relayed through the worker's
 * ReportProgress, so WorkerProgressChanged updates the item view models on the context that
 * started the run. Cancellation uses a CancellationTokenSource: DoStartExport replaces it before
 * each run, Worker_DoWork reads its token, and DoCancelExport cancels it after the user confirms.
 * Worker_RunWorkerCompleted reports the outcome, opens the target folder on success and resets
 * progress in every other case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Interfaces.ExportProjects;
using AlbeDor.Model.Services.ExportProjects;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.ExportWindow
{
    /// <summary>
    /// Exposes selection, progress and command properties for the export dialog, raising change
    /// notifications through NotifyPropertyChanged from BaseDialogViewModel.
    /// </summary>
    public class ExportToLightControlDialogViewModel : BaseDialogViewModel
    {
        /// <summary>
        /// Менеджер сценариев.
        /// </summary>
        private readonly ScenarioManager _scenarioManager;

        /// <summary>
        /// Shows the confirmation boxes, the result boxes and the save-file dialog.
        /// </summary>
        private readonly IInteractionService _interactionService;

        /// <summary>
        /// Supplies the block counts, the CanExport check and the export run itself; its
        /// ProgressChanged event is subscribed only while Worker_DoWork is running.
        /// </summary>
        private readonly IProjectExporter _projectExporter;

        private readonly IProjectManager _projectManager;

        /// <summary>
        /// Passed to every ExportScenarioItemViewModel the constructor builds.
        /// </summary>
        private readonly IAddressingManager _addressingManager;

        private static string _pathToExport;

        private const string ZeroPercent = "0%";

        /// <summary>
        /// Assigned once by the constructor and again by DoSelectFolder; DoStartExport reads it
        /// both for the overwrite prompt and as the export filename.
        /// </summary>
        public string PathToExport
        {
            get { return _pathToExport; }
            set
            {
                if (_pathToExport != value)
                {
                    _pathToExport = value;
                    NotifyPropertyChanged(nameof(PathToExport));
                }
            }
        }

        /// <summary>
        /// A cancelled source stays cancelled, so DoStartExport creates a new one before every run;
        /// DoCancelExport cancels whichever source is current.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// Starts as CancellationToken.None and is taken from _tokenSource at the start of each
        /// Worker_DoWork, so it always belongs to the source of the current run.
        /// </summary>
        private CancellationToken _token;

        private ObservableCollection<ExportScenarioItemViewModel> _scenarios;

        /// <summary>
        /// Frame rates are kept as strings for selection; DoStartExport parses the chosen one into
        /// the int Fps of the export argument.
        /// </summary>
        public List<string> AvailableFps { get; } = new List<string>()
        {
            "25", "30","40", "44"
        };

        public ObservableCollection<ExportScenarioItemViewModel> Scenarios
        {
            get { return _scenarios; }
            set
            {
                if (_scenarios != value)
                {
                    _scenarios = value;
                    NotifyPropertyChanged(nameof(Scenarios));
                }
            }
        }

        private ObservableCollection<ExportItemViewModel> _commonItems;

        public ObservableCollection<ExportItemViewModel> CommonItems
        {
            get { return _commonItems; }
            set
            {
                if (value != _commonItems)
                {
                    _commonItems = value;
                    NotifyPropertyChanged(nameof(CommonItems));
                }
            }
        }

        /// <summary>
        /// Overall percentage of the run, taken only from CommonProgressArgs reports.
        /// </summary>
        private int _percentExport;

        public int PercentExport
        {
            get { return _percentExport; }
            set
            {
                if (value != _percentExport)
                {
                    _percentExport = value;
                    NotifyPropertyChanged(nameof(PercentExport));
                }
            }
        }

        /// <summary>
        /// Starts as "0%" and is later built from CommonProgressArgs as "message - N%".
        /// </summary>
        private string _commonStatus = ZeroPercent;

        public string CommonStatus
        {
            get { return _commonStatus; }
            set
            {
                if (_commonStatus != value)
                {
                    _commonStatus = value;
                    NotifyPropertyChanged(nameof(CommonStatus));
                }
            }
        }

        /// <summary>
        /// True from just before the worker starts until Worker_RunWorkerCompleted finishes
        /// handling the outcome.
        /// </summary>
        private bool _isExporting;

        public bool IsExporting
        {
            get { return _isExporting; }
            set
            {
                if (_isExporting != value)
                {
                    _isExporting = value;
                    NotifyPropertyChanged(nameof(IsExporting));
                }
            }
        }

        private bool _removePrevProject = true;

        public bool RemovePrevProject
        {
            get { return _removePrevProject; }
            set
            {
                if (_removePrevProject != value)
                {
                    _removePrevProject = value;
                    NotifyPropertyChanged(nameof(RemovePrevProject));
                }
            }
        }

        private string _selectedFps;

        public string SelectedFps
        {
            get { return _selectedFps; }
            set
            {
                if (_selectedFps != value)
                {
                    _selectedFps = value;
                    NotifyPropertyChanged(nameof(SelectedFps));
                }
            }
        }

        /// <summary>
        /// The four block items are also the contents of CommonItems; keeping them as fields lets
        /// WorkerProgressChanged update each one directly without searching the collection.
        /// </summary>
        private ExportItemViewModel _rastersItem;

        private ExportItemViewModel _devicesItem;

        private ExportItemViewModel _lampsItem;

        private ExportItemViewModel _universesItem;

        private readonly ICommand _cancelCommand;
        private readonly ICommand _startExportCommand;

        /// <summary>
        /// A new worker is created for every run, and the previous one has its handlers detached
        /// first.
        /// </summary>
        private BackgroundWorker _worker;

        /// <summary>
        /// Builds the default export path from the project folder and name, e.g. folder "C:\Shows"
        /// and name "Demo" give "C:\Shows\Demo.lcproj". Statistics are read only once here, so the
        /// counts shown do not change while the dialog is open.
        /// </summary>
        public ExportToLightControlDialogViewModel(
            ScenarioManager scenarioManager,
            IInteractionService interaction,
            IProjectManager projectManager,
            IAddressingManager addressingManager,
            IProjectExporter projectExporter)
        {
            this._scenarioManager = scenarioManager;
            this._interactionService = interaction;
            this._projectExporter = projectExporter;
            this._projectManager = projectManager;
            this._addressingManager = addressingManager;
            PathToExport = Path.Combine(projectManager.ProjectPath, projectManager.ProjectName + ".lcproj");

            var statistic = _projectExporter.GetStatistics();

            // Devices is the only block created with IsEnabled true; the other three start marked
            // for export but disabled. Of the four blocks, only the devices IsExport flag is
            // copied into the export argument.
            _devicesItem = new ExportItemViewModel()
            {
                Name = Resources.Block_Devices,
                IsExport = true,
                IsEnabled = true,
                Progress = 0,
                ProgressMessage = ZeroPercent,
                Count = statistic.DevicesCount
            };

            _universesItem = new ExportItemViewModel()
            {
                Name = Resources.Block_Universes,
                IsExport = true,
                IsEnabled = false,
                Progress = 0,
                ProgressMessage = ZeroPercent,
                Count = statistic.UniversesCount
            };

            _rastersItem = new ExportItemViewModel()
            {
                Name = Resources.Block_RasterTree,
                IsExport = true,
                IsEnabled = false,
                Progress = 0,
                ProgressMessage = ZeroPercent,
                Count = statistic.RastersCount
            };

            _lampsItem = new ExportItemViewModel()
            {
                Name = Resources.Entity_Lamps,
                IsExport = true,
                IsEnabled = false,
                Progress = 0,
                ProgressMessage = ZeroPercent,
                Count = statistic.LampsCount
            };

            CommonItems = new ObservableCollection<ExportItemViewModel>()
            {
                _devicesItem,
                _universesItem,
                _rastersItem,
                _lampsItem
            };

            // Wraps every scenario from the scenario manager in a view model, starting with zero
            // progress, streaming off and group 1.
            Scenarios = new ObservableCollection<ExportScenarioItemViewModel>(_scenarioManager.GetPrimitives<Scenario>()
                                                                                                               .Select(x => new ExportScenarioItemViewModel(x, _addressingManager)
                                                                                                                            {
                                                                                                                                Progress = 0,
                                                                                                                                AsDmxStream = false,
                                                                                                                                ProgressMessage = ZeroPercent,
                                                                                                                                GroupId = 1
                                                                                                                            }));

            // The command fields are readonly, so they are assigned here and nowhere else.
            _startExportCommand = new Command(DoStartExport);
            _selectAllCommand = new Command(DoSelectAll);
            _deSelectAllCommand = new Command(DoDeselectAll);
            _selectFolderCommand = new Command(DoSelectFolder);
            _cancelCommand = new Command(DoCancelExport);
            _streamAllCommand = new Command(DoStreamAllCommand);
            _streamOffAllCommand = new Command(DoStreamOffAllCommand);

            _tokenSource = new CancellationTokenSource();

            _token = CancellationToken.None;

            // Picks the first rate, "25", as the default.
            SelectedFps = AvailableFps[0];
        }

        /// <summary>
        /// Resets the progress of all four blocks, every scenario and the overall status to zero.
        /// It is called before each run and after any run that did not complete.
        /// </summary>
        private void InitItemsCollections()
        {
            _rastersItem.Progress = 0;
            _rastersItem.ProgressMessage = ZeroPercent;

            _devicesItem.Progress = 0;
            _devicesItem.ProgressMessage = ZeroPercent;

            _lampsItem.Progress = 0;
            _lampsItem.ProgressMessage = ZeroPercent;

            _universesItem.Progress = 0;
            _universesItem.ProgressMessage = ZeroPercent;

            foreach (var scenario in Scenarios)
            {
                scenario.Progress = 0;
                scenario.ProgressMessage = ZeroPercent;
            }

            CommonStatus = ZeroPercent;

            PercentExport = 0;
        }

        public ICommand CancelExportCommand => _cancelCommand;

        /// <summary>
        /// Only signals the current token, and only after the user answers Yes. The run ends as
        /// Cancelled only when ExportCurrentProject throws OperationCanceledException, which
        /// Worker_DoWork catches.
        /// </summary>
        private void DoCancelExport()
        {
            var doCancel = _interactionService.ShowWarningBox(
                                    Resources.ExportProject_CancelConfirm, 
                                    Resources.Export, 
                                    MessageWindowButtons.YesNo);
            if (doCancel == MessageWindowResult.Yes)
            {
                _tokenSource.Cancel();
            }
        }

        public ICommand StartExportCommand => _startExportCommand;

        /// <summary>
        /// Checks run in a fixed order before any state changes: unsaved changes stop the export,
        /// an existing file needs the user to confirm the overwrite, and CanExport must pass. Only
        /// after all three does the dialog switch to exporting, reset progress and start the
        /// worker.
        /// </summary>
        private void DoStartExport()
        {
            if (_projectExporter == null)
            {
                return;
            }

            // A project with unsaved changes is never exported; the user only gets a warning.
            if(_projectManager.IsProjectChanged)
            {
                _interactionService?.ShowMessageBox(
                    Resources.ExportProject_ImpRasterNames,
                    Resources.WarningCantExportUnsaved,
                    MessageWindowButtons.OK,
                    MessageWindowIcons.Warning);
                return;
            }

            var pathToExport = PathToExport;
            // The overwrite prompt is based on the path as it is right now, so choosing a new file
            // through DoSelectFolder changes whether the prompt appears.
            var replaceFile = File.Exists(pathToExport);

            if (replaceFile)
            {
                var doRewrite = _interactionService.ShowWarningBox(
                    Resources.ConfirmRewriteExport,
                    Resources.ApplicationName,
                    MessageWindowButtons.YesNo);
                if (doRewrite != MessageWindowResult.Yes)
                { return; }
            }

            try
            {
                // Returns before IsExporting is set, so a failed check leaves the dialog idle.
                if(!_projectExporter.CanExport(out var errorMessage))
                {
                    _interactionService?.ShowMessageBox(
                                        Resources.ExportProject_ImpRasterNames,
                                        Resources.Error,
                                        MessageWindowButtons.OK,
                                        MessageWindowIcons.Error);
                    return;
                }

                IsExporting = true;

                InitItemsCollections();

                int fps = 25;

                // SelectedFps normally holds one of the AvailableFps strings, e.g. "30" parses to
                // 30.
                int.TryParse(SelectedFps, out fps);

                // Only scenarios with IsExport set are sent, each reduced to its name, its
                // DMX-stream flag and its group id.
                var argument = new ExportProjectArgument()
                {
                    Filename = pathToExport,
                    Scenarios = Scenarios.Where(x => x.IsExport)
                                         .Select(x => new ScenarioExportItem() 
                                                     { ScenarioName = x.Name, ExportAsDmxStream = x.AsDmxStream, GroupId = x.GroupId })
                                         .ToList(),
                    IsDevicesImport = _devicesItem.IsExport,
                    Fps = fps
                };

                // Detaching the old worker's handlers leaves it with no path back into this view
                // model once it is replaced.
                if (_worker != null)
                {
                    _worker.DoWork -= Worker_DoWork;
                    _worker.RunWorkerCompleted -= Worker_RunWorkerCompleted;
                    _worker.ProgressChanged -= WorkerProgressChanged;
                }

                _worker = new BackgroundWorker()
                {
                    WorkerReportsProgress = true,
                    WorkerSupportsCancellation = true
                };
                _worker.DoWork += Worker_DoWork;
                _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
                _worker.ProgressChanged += WorkerProgressChanged;

                // A fresh source is needed here because a source cancelled in an earlier run
                // cannot be reset.
                _tokenSource = new CancellationTokenSource();

                // DoWork runs on a thread-pool thread; ProgressChanged and RunWorkerCompleted come
                // back on the synchronization context captured by this call.
                _worker.RunWorkerAsync(argument);
            }
            catch (Exception e)
            {
                // Covers exceptions raised while setting up the run, before the worker takes over.
                _interactionService?.ShowMessageBox(
                    Resources.ExportProject_Error + "." + Environment.NewLine + e.Message,
                    Resources.Error,
                    MessageWindowButtons.OK,
                    MessageWindowIcons.Error);
            }
        }

        /// <summary>
        /// Dispatches each report by the type of its UserState to the matching block item. Scenario
        /// reports are matched by name to the first scenario with that name, and names with no
        /// match are ignored.
        /// </summary>
        private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState is LampsProgressArgs lampsState)
            {
                _lampsItem.Progress = lampsState.Progress;
                _lampsItem.ProgressMessage = lampsState.Message;
            }
            else if (e.UserState is RastersProgressArgs rastersState)
            {
                _rastersItem.Progress = rastersState.Progress;
                _rastersItem.ProgressMessage = rastersState.Message;
            }
            else if (e.UserState is DevicesProgressArgs devsState)
            {
                _devicesItem.Progress = devsState.Progress;
                _devicesItem.ProgressMessage = devsState.Message;
            }
            else if (e.UserState is UniversesProgressArgs univsState)
            {
                _universesItem.Progress = univsState.Progress;
                _universesItem.ProgressMessage = univsState.Message;
            }
            else if (e.UserState is ScenarioProgressArgs scenario)
            {
                var scenarioVM = Scenarios.FirstOrDefault(x => x.Name == scenario.ScenarioName);
                if (scenarioVM != null)
                {
                    scenarioVM.Progress = scenario.Progress;
                    scenarioVM.ProgressMessage = scenario.Message;
                }
            }

            // This is a separate if rather than part of the chain above, so it is checked
            // whichever branch matched.
            if (e.UserState is CommonProgressArgs commonState)
            {
                // For example, a message "Saving" with progress 40 gives "Saving - 40%" and sets
                // PercentExport to 40.
                CommonStatus = $"{commonState.Message} - {commonState.Progress}%";
                PercentExport = commonState.Progress;
            }
        }

        /// <summary>
        /// Turns the worker's outcome into a message box. On success the final progress stays on
        /// screen; every other outcome resets progress through InitItemsCollections.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool doRefresh = true;
            // Worker_DoWork leaves the result null only when its argument was not an
            // ExportProjectArgument, and that case falls through to the branches below.
            if (e.Result is ExportLightControlResult result)
            {
                var message = result.Message;
                var title = Resources.GeneralInfo;
                MessageWindowIcons icons = MessageWindowIcons.Information;
                // Picks the title and icon for each outcome. Only Completed turns the progress
                // reset off; any other value keeps the defaults GeneralInfo and Information.
                switch (result.Result)
                {
                    case ExportResultEnum.Failed:
                        title = Resources.Error;
                        icons = MessageWindowIcons.Error;
                        break;
                    case ExportResultEnum.Cancelled:
                        title = Resources.Cancel;
                        icons = MessageWindowIcons.Warning;
                        break;
                    case ExportResultEnum.Completed:
                        doRefresh = false;
                        break;
                    default:
                        break;
                }

                if (result.Result == ExportResultEnum.Completed)
                {
                    // On success, opens the folder that contains the exported file in the shell,
                    // if that folder exists.
                    var path = Path.GetDirectoryName(PathToExport);
                    if (Directory.Exists(path))
                    {
                        Process.Start(new System.Diagnostics.ProcessStartInfo(path)
                                      { UseShellExecute = true, Verb = "open" });
                    }
                }

                _interactionService?.ShowMessageBox(
                                    message,
                                    title,
                                    MessageWindowButtons.OK,
                                    icons);
            }
            else if (e.Error != null)
            {
                _interactionService?.ShowMessageBox(
                    Resources.ExportProject_Error + "." + Environment.NewLine + e.Error?.Message,
                    Resources.Error,
                    MessageWindowButtons.OK,
                    MessageWindowIcons.Error);
            }
            else
            {
                // Reached when there is neither a result nor an error, which is the case of a
                // missing export argument.
                _interactionService?.ShowMessageBox(
                    Resources.ExportProject_Error ?? "",
                    Resources.Error,
                    MessageWindowButtons.OK,
                    MessageWindowIcons.Error);
            }

            if (doRefresh)
            {
                InitItemsCollections();
            }
            // Cleared for every outcome, so the dialog always returns to its idle state.
            IsExporting = false;
        }

        /// <summary>
        /// Runs on the worker thread: it subscribes to exporter progress, runs the export with the
        /// current token and turns each outcome into an ExportLightControlResult. The finally block
        /// always unsubscribes and stores the result, whether the export completed, was cancelled
        /// or failed.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var arg = e.Argument as ExportProjectArgument;
            var result = new ExportLightControlResult();
            if (arg == null)
            {
                e.Result = null;
                return;
            }

            // Reads the token of the source that DoStartExport created just before RunWorkerAsync.
            _token = _tokenSource.Token;

            // Removing the handler before adding it keeps exactly one subscription, even if an
            // earlier run's handler were still attached.
            _projectExporter.ProgressChanged -= ExportProgressChanged;
            _projectExporter.ProgressChanged += ExportProgressChanged;

            try
            {
                _projectExporter.ExportCurrentProject(arg, _token);
                result.Message = Resources.ExportProject_Completed + "." + Environment.NewLine + arg.Filename;
                result.Result = ExportResultEnum.Completed;
            }
            catch (OperationCanceledException)
            {
                // CancelAsync only sets the worker's CancellationPending flag; the Cancelled
                // result stored here is what the completion handler acts on.
                result.Message = Resources.ExportProject_Canceled ?? "";
                result.Result = ExportResultEnum.Cancelled;
                (sender as BackgroundWorker)?.CancelAsync();
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, becomes the message shown in the
                // completion handler.
                result.Message = ex.ToString();
                result.Result = ExportResultEnum.Failed;
            }
            finally
            {
                _projectExporter.ProgressChanged -= ExportProgressChanged;
                e.Result = result;
            }
        }

        /// <summary>
        /// Relays exporter events through the current worker's ReportProgress, so that
        /// WorkerProgressChanged is raised through the worker's marshalling rather than on the
        /// exporter's thread.
        /// </summary>
        private void ExportProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            _worker.ReportProgress(e.ProgressPercentage, e.UserState);
        }

        private readonly ICommand _selectFolderCommand;

        public ICommand SelectFolderCommand => _selectFolderCommand;

        /// <summary>
        /// Opens a save dialog filtered to .lcproj files, starting at the current path; the
        /// callback stores whatever the dialog returns in PathToExport.
        /// </summary>
        private void DoSelectFolder()
        {
            _interactionService.ShowSelectSaveFileDialog(
                Resources.SelectFile, 
                "Export ControlX Projects (*.lcproj)|*.lcproj",
                PathToExport, 
                folder => 
            {
                PathToExport = folder;
            });
        }

        private readonly ICommand _selectAllCommand;

        public ICommand SelectAllCommand => _selectAllCommand;

        /// <summary>
        /// Selects only scenarios that are enabled; disabled ones keep their current IsExport
        /// value.
        /// </summary>
        private void DoSelectAll()
        {
            foreach (ExportScenarioItemViewModel scenario in Scenarios)
            {
                if (scenario.IsEnabled)
                {
                    scenario.IsExport = true;
                }
            }
        }

        private readonly ICommand _deSelectAllCommand;

        public ICommand DeSelectAllCommand => _deSelectAllCommand;

        /// <summary>
        /// Clears the selection on every scenario, including disabled ones.
        /// </summary>
        private void DoDeselectAll()
        {
            foreach (ExportScenarioItemViewModel scenario in Scenarios)
            {
                scenario.IsExport = false;
            }
        }

        private readonly ICommand _streamAllCommand;
        public ICommand StreamAllCommand => _streamAllCommand;

        /// <summary>
        /// Turns streaming on only for scenarios that are selected for export and report
        /// CanAsDmxStream.
        /// </summary>
        private void DoStreamAllCommand()
        {
            foreach (ExportScenarioItemViewModel scenario in Scenarios.Where(x=>x.IsExport))
            {
                if(scenario.CanAsDmxStream)
                {
                    scenario.AsDmxStream = true;
                }
            }
        }

        private readonly ICommand _streamOffAllCommand;
        public ICommand StreamOffAllCommand => _streamOffAllCommand;

        /// <summary>
        /// Turns streaming off for every scenario, whether it is selected or not.
        /// </summary>
        private void DoStreamOffAllCommand()
        {
            foreach (ExportScenarioItemViewModel scenario in Scenarios)
            {
                scenario.AsDmxStream = false;
            }
        }
    }
}
