/*
 * Starts the application: it resolves services from the composing root, checks the 3D hardware,
 * and initializes the rooms, the history command builder and the application instance. It then
 * builds the main window's view model and shows the window. Finally it opens the start room, or
 * hands the given file to the view model when that file exists. Load must run once, after the
 * composing root can resolve every service used here.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using AlbeDor.Model;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Repository;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.Engine3D.Core;
using AlbeDor.Control.ViewModels;

namespace AlbeDor.Control
{
    public class Bootstrapper
    {
        private readonly ComposingRoot _composingRoot;
        private readonly string _loadFilePath;

        /// <summary>
        /// The path defaults to the empty string; File.Exists returns false for it, so a plain
        /// start opens the start room.
        /// </summary>
        public Bootstrapper(ComposingRoot composingRoot, string loadFilePath = "")
        {
            _composingRoot = composingRoot;
            _loadFilePath = loadFilePath;
        }

        public void Load()
        {
            ISelection selection = _composingRoot.Resolve<ISelection>();
            IEnumerable<IBlock> blocks = _composingRoot.ResolveMany<IBlock>();
            ILogicalTreeService logicalTreeService = _composingRoot.Resolve<ILogicalTreeService>();
            IProjectManager projectManager = _composingRoot.Resolve<IProjectManager>();
            ScenarioManager scenarioManager = _composingRoot.Resolve<ScenarioManager>();
            RasterManager rasterManager = _composingRoot.Resolve<RasterManager>();
            IAddressingManager addressingManager = _composingRoot.Resolve<IAddressingManager>();
            DocumentationManager documentationManager = _composingRoot.Resolve<DocumentationManager>();
            ScheduleManager scheduleManager = _composingRoot.Resolve<ScheduleManager>();
            ILayerManager layerManager = _composingRoot.Resolve<ILayerManager>();
            IEffectFactory effectFactory = _composingRoot.Resolve<IEffectFactory>();
            IRoomManager roomManager = _composingRoot.Resolve<IRoomManager>();

            // The scene manager is not resolved from the container; it is the singleton tree of
            // the main 3D view, held by the logical tree service.
            SceneManager sceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Main3DViewSingleton);
            IRepositoryItemLoader repositoryItemLoader = _composingRoot.Resolve<IRepositoryItemLoader>();
            IInteractionService interactionService = _composingRoot.Resolve<IInteractionService>();
               
            // The hardware check runs before any initialization. On failure it shows an error,
            // asks the application to shut down and returns, so no window is ever shown.
            if (Engine.CheckHardware() == false)
            {
                interactionService.ShowErrorBox(Resources.HardwareError, Resources.Error);
                Application.Current.Shutdown();
                return;
            }

            // The room manager is initialized first and then passed, with the other managers, into
            // the history command builder.
            roomManager.RoomsInit(_composingRoot.Resolve<IModeAnalyzer>(), projectManager);
            HistoryCommandBuilder.Current.Init(selection, projectManager,
                layerManager, scenarioManager, rasterManager, addressingManager, documentationManager,
                scheduleManager, effectFactory, sceneManager, roomManager);            
            LCApplication.Instance.Init(repositoryItemLoader);

            MainWindowViewModel viewModel = _composingRoot.Resolve<MainWindowViewModel>();
            // The view models are built for three rooms, in the order start, engineering and
            // player.
            viewModel.CreateViewModels(blocks, new Rooms[]{ Rooms.Start, Rooms.Engineering, Rooms.Player });
            // Show window
            IWindow mainWindow = interactionService.GetMainWindow();
            mainWindow.SetDataContext(viewModel);
            mainWindow.Show();
            // Closing the main window ends the whole application.
            mainWindow.Closed += (_, _) => Application.Current.Shutdown();

            // Load document
            if (!File.Exists(_loadFilePath))
            {
                // This branch runs when the path is empty, null or points to no existing file.
                viewModel.SwitchToStartRoom();
            }
            else
            {
                LCApplication.Instance.RaiseShowWaitCursor(true);
                // The finally block turns the wait cursor off again even if setting the dropped
                // path throws.
                try
                {
                    viewModel.DroppedFilePath = _loadFilePath;
                }
                finally
                {
                    LCApplication.Instance.RaiseShowWaitCursor(false);
                }
            }
        }

        private string GetStartupProjectFromReg()
        {
            //从reg获取启动命令行参数
            return CommandParameters.CreateFromReg().LoadFilePath;
        }
    }
}
