/*
 * Starts the visualizer by resolving services from the composing root, checking the hardware,
 * initialising the rooms, the history command builder and the application singleton, and then
 * showing the main window bound to its view model. If the hardware check fails, the app shuts down
 * before any of that setup runs. After the window is shown, a load path naming an existing file is
 * handed to the view model under a wait cursor. Otherwise the start room is shown. Closing the
 * main window shuts the application down.
 */
using System.IO;
using System.Windows;
using AlbeDor.ViewModel.Services;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using ILogicalTreeService = AlbeDor.Model.LT.ILogicalTreeService;
using AlbeDor.Model.Utils;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.Repository;
using AlbeDor.Model;
using AlbeDor.Visualizer.ViewModels;
using AlbeDor.Engine3D.Core;
using AlbeDor.UI.Strings;

namespace AlbeDor.Visualizer {
    public class Bootstrapper {
        private readonly ComposingRoot _composingRoot;
        private readonly string _loadFilePath;

        /// <summary>
        /// The empty default path makes File.Exists return false, so Load switches to the start
        /// room when no path is given.
        /// </summary>
        public Bootstrapper(ComposingRoot composingRoot, string loadFilePath = "") {
            _composingRoot = composingRoot;
            _loadFilePath = loadFilePath;
        }

        public void Load() {
            var selection = _composingRoot.Resolve<ISelection>();
            var blocks = _composingRoot.ResolveMany<IBlock>();
            var logicalTreeService = _composingRoot.Resolve<ILogicalTreeService>();
            var projectManager = _composingRoot.Resolve<IProjectManager>();
            var scenarioManager = _composingRoot.Resolve<ScenarioManager>();
            var rasterManager = _composingRoot.Resolve<RasterManager>();
            var addressingManager = _composingRoot.Resolve<IAddressingManager>();
            var documentationManager = _composingRoot.Resolve<DocumentationManager>();
            var scheduleManager = _composingRoot.Resolve<ScheduleManager>();
            var layerManager = _composingRoot.Resolve<ILayerManager>();
            var effectFactory = _composingRoot.Resolve<IEffectFactory>();
            var roomManager = _composingRoot.Resolve<IRoomManager>();
            // The scene is the logical tree of the main 3D view, passed on to the history command
            // builder.
            var sceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Main3DViewSingleton);
            var repoLoader = _composingRoot.Resolve<IRepositoryItemLoader>();
            var interactionService = _composingRoot.Resolve<IInteractionService>();

            // 检查软硬件
            if (!Engine.CheckHardware()) {
                interactionService.ShowErrorBox(Resources.HardwareError, Resources.Error);
                // Shutdown only requests exit, so the return below is what skips the remaining
                // initialisation and window creation.
                Application.Current.Shutdown();
                return;
            }

            roomManager.RoomsInit(_composingRoot.Resolve<IModeAnalyzer>(), projectManager);
            HistoryCommandBuilder.Current.Init(selection, projectManager, layerManager, scenarioManager, rasterManager, addressingManager, documentationManager, scheduleManager, effectFactory, sceneManager, roomManager);
            LCApplication.Instance.Init(repoLoader);
            var viewModel = _composingRoot.Resolve<MainWindowViewModel>();
            // The view models are built from every resolved block, with the start and player rooms
            // listed explicitly.
            viewModel.CreateViewModels(blocks, [Rooms.Start, Rooms.Player]);
            var mainWindow = interactionService.GetMainWindow();
            mainWindow.SetDataContext(viewModel);
            mainWindow.Show();
            // Closing the main window ends the whole application, not just that window.
            mainWindow.Closed += (_, _) => Application.Current.Shutdown();

            // 文件存在则加载,否则切换到开始房间
            if (!File.Exists(_loadFilePath)) {
                viewModel.SwitchToStartRoom();
            }
            else {
                // The finally block clears the wait cursor even if assigning the path throws.
                LCApplication.Instance.RaiseShowWaitCursor(true);
                try {
                    // The file is handed over through the view model's dropped-path property, not
                    // a separate call.
                    viewModel.DroppedFilePath = _loadFilePath;
                }
                finally {
                    LCApplication.Instance.RaiseShowWaitCursor(false);
                }
            }
        }

        /// <summary>
        /// Builds command parameters from the registry and returns only their load file path.
        /// </summary>
        private string GetStartupProjectFromReg() {
            return CommandParameters.CreateFromReg().LoadFilePath;
        }
    }
}
