/*
 * Runs a dialog that renders part of a chosen scenario to a video file on a BackgroundWorker. The
 * constructor loads the scenario wrappers, creates the commands and the worker, and sets the
 * folder to the user's Videos folder. Start is enabled once a scenario, a folder and a file name
 * are set and the worker is idle. DoStartRender first checks for overwriting; DoWork then passes
 * the selected scenario, tick range, folder and name to the video maker. Progress comes from the
 * video maker's own event, and completion reports errors, can open the output, resets progress and
 * refreshes command state.
 */
using AlbeDor.Global;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Render;
using AlbeDor.Model.VideoMaker;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace AlbeDor.ViewModel.Render
{
    public class RenderVideoDialogVM : BaseDialogViewModel
    {
        #region Fields

        readonly ScenarioManager _scenarioManager;
        readonly IVideoMaker _videoMaker;
        readonly IInteractionService _interactionService;

        private int _currentProgress;
        Command _startRenderCommand;
        Command _cancelRenderCommand;
        Command _openGetFilePathDialogCommand;


        /// <summary>
        /// Both values are in milliseconds: StartTime and EndTime convert them with
        /// TimeSpan.FromMilliseconds.
        /// </summary>
        long _startTick;
        long _endTick;
        /// <summary>
        /// Минимальное значение по оси
        /// </summary>
        long _minTickValue;
        /// <summary>
        /// Максимальное значение по оси
        /// </summary>
        long _maxTickValue;
        #endregion
        #region Constructor

        /// <summary>
        /// The order of steps matters. _startRenderCommand must exist before FolderPath is
        /// assigned, because the FolderPath setter calls its OnCanExecuteChanged. _openTargetFolder
        /// is set on the field, so no notification is raised.
        /// </summary>
        public RenderVideoDialogVM(ScenarioManager scenarioManager, IVideoMaker videoMaker, IInteractionService interactionService)
        {
            _scenarioManager = scenarioManager ?? throw new ArgumentNullException(nameof(scenarioManager));
            _videoMaker = videoMaker ?? throw new ArgumentNullException(nameof(videoMaker));
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));

            InitScenarioList();

            _videoMaker.ProgressChanged += VideoMakerProgressChanged;
            _startRenderCommand = new Command(DoStartRender, CanStartRender);
            _cancelRenderCommand = new Command(DoCancelRender, CanCancelRender);
            _openGetFilePathDialogCommand = new Command(DoGetFilePath);
            _openTargetFolder = true;
            FolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);

            // Only cancellation and completion are wired here. Progress reaches the dialog through
            // the video maker's ProgressChanged event, not through the worker.
            _worker = new BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += DoWork;
            _worker.WorkerReportsProgress = true;
            _worker.RunWorkerCompleted += RunWorkerCompleted;
        }

        string _folderPath;
        /// <summary>
        /// Changing the folder also updates IsFolderSelected and asks the start command to check
        /// again whether it can run.
        /// </summary>
        public string FolderPath
        {
            get => _folderPath;
            set
            {
                _folderPath = value;
                NotifyPropertyChanged(nameof(FolderPath));
                NotifyPropertyChanged(nameof(IsFolderSelected));
                _startRenderCommand.OnCanExecuteChanged();
            }
        }

        public ICommand OpenGetFilePathDialogCommand => _openGetFilePathDialogCommand;

        /// <summary>
        /// Runs after Make returns or throws. The output folder opens only when OpenTargetFolder is
        /// set and the video maker reports success. Any exception from DoWork arrives as e.Error
        /// and is shown in an error box. Command states and IsRendering are then refreshed and
        /// progress goes back to 0.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (OpenTargetFolder && _videoMaker is {success : true})
            {
                ExplorerHelper.OpenFolderInExplorer(_videoMaker.GetFilePath(FolderPath, FileName), true);
            }
            if (e.Error != null)
            {
                _interactionService.ShowErrorBox(e.Error.Message, Resources.VideoMakerTitle);
            }
            _startRenderCommand.OnCanExecuteChanged();
            _cancelRenderCommand.OnCanExecuteChanged();
            NotifyPropertyChanged(nameof(IsRendering));
            CurrentProgress = 0;
        }

        /// <summary>
        /// Builds a new list of enum values on each read.
        /// </summary>
        public List<RenderResolution> ResolutionItems => Helper.GetEnumValues<RenderResolution>();

        /// <summary>
        /// Resolution, like Fps, is stored on the video maker itself, which Make then uses.
        /// </summary>
        public RenderResolution SelectedResolution
        {
            get {return _videoMaker.Resolution; }
            set { _videoMaker.Resolution = value; }
        }

        string _fileName;
        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                NotifyPropertyChanged(nameof(FileName));
                OnFileNameChanged();
            }
        }

        bool _openTargetFolder;
        public bool OpenTargetFolder
        {
            get {
                return _openTargetFolder;
            }
            set {
                _openTargetFolder = value;
                NotifyPropertyChanged(nameof(OpenTargetFolder));
            }
        }

        /// <summary>
        /// Shown as hh:mm:ss.f, so 83500 ms reads "00:01:23.5". Text that TimeSpan.TryParse rejects
        /// is ignored, and parsed values still pass through StartTick's range check.
        /// </summary>
        public string StartTime
        {
            get => TimeSpan.FromMilliseconds(StartTick).ToString(@"hh\:mm\:ss\.f");
            set
            {
                if (TimeSpan.TryParse(value, out TimeSpan result))
                {
                    StartTick = (long)result.TotalMilliseconds;
                }
            }
        }
        public string EndTime
        {
            get => TimeSpan.FromMilliseconds(EndTick).ToString(@"hh\:mm\:ss\.f");
            set
            {
                if (TimeSpan.TryParse(value, out TimeSpan result))
                {
                    EndTick = (long)result.TotalMilliseconds;
                }
            }
        }

        /// <summary>
        /// Start must stay more than 1000 ms below EndTick: with EndTick 10000, a start of 9000 is
        /// rejected and 8999 is accepted. A rejected value raises no notification.
        /// </summary>
        public long StartTick
        {
            get => _startTick;
            set
            {
                if (value >= EndTick - 1000)
                {
                    return;
                }
                _startTick = value;
                NotifyPropertyChanged(nameof(StartTick));
                NotifyPropertyChanged(nameof(StartTime));
            }
        }
        /// <summary>
        /// End must exceed StartTick by more than 1000 ms: with StartTick 0, an end of 1000 is
        /// rejected and 1001 is accepted.
        /// </summary>
        public long EndTick
        {
            get => _endTick;
            set
            {
                if (value <= StartTick + 1000)
                {
                    return;
                }
                _endTick = value;
                NotifyPropertyChanged(nameof(EndTick));
                NotifyPropertyChanged(nameof(EndTime));
            }
        }
        /// <summary>
        /// Минимальное значение по оси
        /// </summary>
        public long MinTickValue
        {
            get { return _minTickValue; }
            set
            {
                _minTickValue = value;
                NotifyPropertyChanged(nameof(MinTickValue));
            }
        }
        /// <summary>
        /// Максимальное значение по оси
        /// </summary>
        public long MaxTickValue
        {
            get { return _maxTickValue; }
            set
            {
                _maxTickValue = value;
                NotifyPropertyChanged(nameof(MaxTickValue));
            }
        }

        public int Fps
        {
            get => _videoMaker.Fps;
            set
            {
                _videoMaker.Fps = value;
                NotifyPropertyChanged(nameof(Fps));
            }
        }

        /// <summary>
        /// Reports false when _worker is null.
        /// </summary>
        public bool IsRendering => _worker?.IsBusy ?? false;

        public ICommand StartRenderCommand => _startRenderCommand;
        public ICommand CancelRenderCommand => _cancelRenderCommand;

        public int CurrentProgress
        {
            get => _currentProgress; set
            {
                if (_currentProgress != value)
                {
                    _currentProgress = value;
                    NotifyPropertyChanged(nameof(CurrentProgress));
                }
            }
        }
        /// <summary>
        /// Filled once in the constructor from the scenario manager.
        /// </summary>
        public ObservableCollection<ScenarioVM> Scenarios { get; set; }
        ScenarioVM _selectedScenario;
        public ScenarioVM SelectedScenario
        {
            get => _selectedScenario;
            set
            {
                _selectedScenario = value;
                NotifyPropertyChanged(nameof(SelectedScenario));
                OnSelectedScenarioChanged();
            }
        }

        public bool IsScenarioSelected => SelectedScenario != null;
        public bool IsFolderSelected => !string.IsNullOrEmpty(FolderPath);
        public bool IsFileNameSelected => !string.IsNullOrEmpty(FileName);
        #endregion
        #region Methods

        private void InitScenarioList()
        {
            Scenarios = new ObservableCollection<ScenarioVM>();
            var scenariosColl = _scenarioManager.GetPrimitives<Model.Entities.Playing.Scenario>();
            foreach (var scenario in scenariosColl)
            {
                Scenarios.Add(new ScenarioVM(scenario));
            }
        }
        /// <summary>
        /// CheckFileName can stop the run, by an empty name or a declined overwrite. The
        /// notifications come after RunWorkerAsync so that IsBusy already reads true when the
        /// commands check their state.
        /// </summary>
        private void DoStartRender()
        {
            if (CheckFileName())
            {
                _worker.RunWorkerAsync();
                NotifyPropertyChanged(nameof(IsRendering));
                _startRenderCommand.OnCanExecuteChanged();
                _cancelRenderCommand.OnCanExecuteChanged();
            }
        }

        readonly BackgroundWorker _worker;
        /// <summary>
        /// Runs on the worker thread and reads the dialog's current selection, range, folder and
        /// name when it starts.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            _videoMaker.Make(SelectedScenario.Value, StartTick, EndTick, FolderPath, FileName);
        }
        private bool CanStartRender(object obj)
        {
            return IsScenarioSelected && IsFolderSelected && IsFileNameSelected && !_worker.IsBusy;
        }

        private void VideoMakerProgressChanged(object sender, int progress)
        {
            CurrentProgress = progress;
        }

        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CurrentProgress = e.ProgressPercentage;
        }

        /// <summary>
        /// StartTick is set while EndTick still holds the previous range, so its check uses the old
        /// end. On the first selection EndTick is 0, so StartTick = 0 is rejected (0 &gt;= -1000)
        /// and simply stays 0; EndTick then takes TotalTicks if that is above 1000. A scenario of
        /// 1000 ticks or fewer leaves EndTick unchanged.
        /// </summary>
        private void OnSelectedScenarioChanged()
        {
            StartTick = 0;
            EndTick = SelectedScenario?.Value.TotalTicks ?? 0;
            MinTickValue = 0;
            MaxTickValue = SelectedScenario?.Value.TotalTicks ?? 0;
            _startRenderCommand.OnCanExecuteChanged();
            NotifyPropertyChanged(nameof(IsScenarioSelected));
        }

        private void DoGetFilePath()
        {
            _interactionService.ShowSelectFolderDialog(SetPath);
        }
        private void SetPath(string folderPath)
        {
            FolderPath = folderPath;
        }

        private void OnFileNameChanged()
        {
            _startRenderCommand.OnCanExecuteChanged();
        }

        /// <summary>
        /// An existing target file triggers a Yes/No prompt. Answering No clears FileName, and
        /// through its setter that disables start until a new name is entered.
        /// </summary>
        private bool CheckFileName()
        {
            if (string.IsNullOrEmpty(FileName))
            {
                _startRenderCommand.OnCanExecuteChanged();
                return false;
            }

            string path = _videoMaker.GetFilePath(FolderPath, FileName);
            if (File.Exists(path))
            {
                if (_interactionService.ShowInformationBox(Resources.TheFileWillBeOverwritten,
                    Resources.VideoMakerTitle, MessageWindowButtons.YesNo) == MessageWindowResult.No)
                {
                    FileName = string.Empty;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the worker's cancellation flag and also calls Cancel on the video maker, because
        /// the Make call running in DoWork is what has to stop.
        /// </summary>
        private void DoCancelRender()
        {
            _worker.CancelAsync();
            _cancelRenderCommand.OnCanExecuteChanged();
            _videoMaker.Cancel();
        }
        private bool CanCancelRender(object obj)
        {
            return _worker.IsBusy;
        }

        private bool CanOpenFolder(object obj)
        {
            return !string.IsNullOrEmpty(FolderPath);
        }

        private void DoOpenFolder()
        {
            ExplorerHelper.OpenFolderInExplorer(FolderPath, false);
        }

        #endregion
    }
}
