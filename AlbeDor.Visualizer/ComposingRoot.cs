/*
 * Builds the visualizer's DryIoc container and hands it out through IEntityResolver. Compose must
 * run before any Resolve call, because it creates the container. It registers the root itself,
 * then views under IBlock and dialogs under IWindow, each keyed by its own type. Next come
 * services and view models, mostly as singletons, and last the update service. The Resolve and
 * ResolveMany methods forward to that container. ResolveProperties fills the members of the
 * property grid block after it has been built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DryIoc;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Core.Services.DrawingDataCache;
using AlbeDor.Core.Services.Importer;
using AlbeDor.Core.Services.Importer.Converters;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Global.Enums;
using AlbeDor.Hardware.Equipment.Licensing;
using AlbeDor.Hardware.Equipment.Models.Modbus;
using AlbeDor.Model.BackgroundTasks;
using AlbeDor.Model.LT;
using AlbeDor.Model.RestApi;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.GlDispatcher;
using AlbeDor.Model.Services.PivotPointEditor;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Repository;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.Model.VideoMaker;
using AlbeDor.Serialization;
using AlbeDor.ShaderEffects.Gl;
using AlbeDor.ShaderEffects.Interfaces;
using AlbeDor.ShaderEffects.ShaderManager;
using AlbeDor.UI.Desktop.WPF.Views.Blocks;
using AlbeDor.UI.Desktop.WPF.Views.Controls;
using AlbeDor.UI.Desktop.WPF.Views.Updating;
using AlbeDor.UI.Desktop.WPF.Views.Windows;
using AlbeDor.ViewModel.BackgroundTasks;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.DialogWindows.Settings.ProjectInfo;
using AlbeDor.ViewModel.Render;
using AlbeDor.ViewModel.Services;
using AlbeDor.Visualizer.ViewModels;

namespace AlbeDor.Visualizer
{
    /// <summary>
    /// Acts as the composition root and also as the resolver that the registered components
    /// receive, so they can resolve further services from the same container.
    /// </summary>
    public class ComposingRoot : IEntityResolver
    {
        /// <summary>
        /// Stays null until Compose assigns it, so every resolve method needs Compose to have run
        /// first.
        /// </summary>
        private Container Container { get; set; }

        /// <summary>
        /// The order of registrations only matters where the same unkeyed service type is
        /// registered more than once. Keyed registrations and singletons are not created until
        /// something first resolves them.
        /// </summary>
        public void Compose()
        {
            // These rules pick the constructor whose arguments can all be resolved and inject
            // properties and fields automatically. They apply to every registration below,
            // including those that pass no factory method of their own.
            Container = new Container(Rules.Default.With(FactoryMethod.ConstructorWithResolvableArguments, null, PropertiesAndFields.Auto));
            // Registered as an existing instance, so a component that asks for IEntityResolver
            // gets this same object, with its container.
            Container.RegisterInstance<IEntityResolver>(this);

            // Each view is keyed by its own Type. A caller asks for one view with that key, and
            // ResolveMany<IBlock> returns all of them together. Views registered as transient give
            // a new instance on every resolve.
            Container.Register<IBlock, SceneTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(SceneTreeView));
            Container.Register<IBlock, LampsTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(LampsTreeView));
            Container.Register<IBlock, AddressLampsTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(AddressLampsTreeView));
            Container.Register<IBlock, DevicesView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(DevicesView));
            Container.Register<IBlock, ScenarioTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ScenarioTreeView));
            Container.Register<IBlock, ScheduleGroupView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ScheduleGroupView));
            Container.Register<IBlock, RastersTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(RastersTreeView));
            // GraphicView and StartPageView are singletons, so every resolve with their key
            // returns the same control.
            Container.Register<IBlock, GraphicView>(Reuse.Singleton, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(GraphicView));
            // Registrations with no reuse argument take the container's default reuse, which in
            // DryIoc's default rules is transient.
            Container.Register<IBlock, PropertyGridView>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(PropertyGridView));
            Container.Register<IBlock, StartPageView>(Reuse.Singleton, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(StartPageView));
            Container.Register<IBlock, ScenarioEditView>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ScenarioEditView));
            Container.Register<IBlock, RasterEditorView>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(RasterEditorView));
            Container.Register<IBlock, LayersView>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(LayersView));
            Container.Register<IBlock, PivotPointsEditorView>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(PivotPointsEditorView));
            Container.Register<IBlock, EngineeringView>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(EngineeringView));
            Container.Register<IBlock, ProjectReportView>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ProjectReportView));
            Container.Register<IBlock, ReportStructureView>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ReportStructureView));
            Container.Register<IBlock, UniversesTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(UniversesTreeView));
            Container.Register<IBlock, AddressMapView>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(AddressMapView));
            Container.Register<IBlock, VideoPlayer>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(VideoPlayer));

            // MainWindow is the only IWindow registered without a service key, so a plain
            // Resolve<IWindow>() returns this singleton. Every other window must be resolved by
            // its key.
            Container.Register<IWindow, MainWindow>(Reuse.Singleton, FactoryMethod.ConstructorWithResolvableArguments);
            Container.Register<IWindow, SettingsWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(SettingsWindow));
            Container.Register<IWindow, SetColorWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(SetColorWindow));
            Container.Register<IWindow, ScheduleDateWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ScheduleDateWindow));
            Container.Register<IWindow, SetColorToDeviceWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(SetColorToDeviceWindow));
            Container.Register<IWindow, ProjectInfoWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ProjectInfoWindow));
            Container.Register<IWindow, EnvironmentLightSettingsWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(EnvironmentLightSettingsWindow));
            Container.Register<IWindow, AboutWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(AboutWindow));
            Container.Register<IWindow, LicenseKeyChangedWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(LicenseKeyChangedWindow));
            Container.Register<IWindow, ErrorReportView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ErrorReportView));
            Container.Register<IWindow, ExportToSfxWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ExportToSfxWindow));
            Container.Register<IWindow, CalendarWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(CalendarWindow));
            Container.Register<IWindow, ListDialog>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ListDialog));
            Container.Register<IWindow, ControlsGuideWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ControlsGuideWindow));
            // The message window is a singleton under its own interface, separate from the keyed
            // IWindow dialogs.
            Container.Register<IMessageWindow, MessageWindow>(Reuse.Singleton);
            Container.Register<IWindow, ExceptionInfoWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ExceptionInfoWindow));
            Container.Register<IWindow, UpdateWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(UpdateWindow));
            Container.Register<IWindow, ControlSettingsDialog>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ControlSettingsDialog));

            // Both rooms are unkeyed registrations of Room, so ResolveMany<Room> returns the two
            // singletons together.
            Container.Register<Room, StartRoom>(Reuse.Singleton);
            Container.Register<Room, PlayerRoom>(Reuse.Singleton);
            Container.Register<IFileService, FileService>(Reuse.Singleton);
            Container.Register<MainWindowViewModel, MainWindowViewModel>(Reuse.Singleton);
            Container.Register<ISelection, Selection>(Reuse.Singleton);
            Container.Register<ILogicalTreeService, LogicalTreeService>(Reuse.Singleton);
            // Made.Of fixes the constructor call with these two string arguments instead of
            // letting the container choose a constructor.
            Container.Register<ILayoutManager, LayoutManager>(Made.Of(() => new LayoutManager("ControlDock", "ControlDefaultToolbar")), Reuse.Singleton);
            Container.Register<IEffectFactory, EffectFactory>(Reuse.Singleton);
            Container.Register<IScenarioPlayer, ScenarioPlayer>(Reuse.Singleton);
            Container.Register<MultiPlayer, MultiPlayer>(Reuse.Singleton);
            Container.Register<ITreeVMFactory, TreeVMFactory>(Reuse.Singleton);
            Container.Register<ISettingsService, SettingsService>(Reuse.Singleton);
            Container.Register<IGizmoProcessor, GizmoProcessor>(Reuse.Singleton);
            Container.Register<ISaveLoadSceneObject, SaveLoadSceneObject>(Reuse.Singleton);
            Container.Register<ISaveLoadMeshService, SaveLoadMeshService>(Reuse.Singleton);
            Container.Register<IInteractionService, InteractionService>(Reuse.Singleton);
            // The repository item loader is transient, so each component that depends on it gets
            // its own loader.
            Container.Register<IRepositoryItemLoader, RepositoryItemLoader>(Reuse.Transient);
            Container.Register<IBackgroundTaskManager, BackgroundTaskManager>(Reuse.Singleton);
            // IVideoMaker maps to FakeVideoMaker (the visualizer renders no video, like Control) and
            // IProjectManager to the visualizer's own ProjectManager.
            Container.Register<IVideoMaker, Control.Services.FakeVideoMaker>(Reuse.Singleton);
            Container.Register<IProjectManager, Services.ProjectManager>(Reuse.Singleton);
            Container.Register<ISerializationManager, JsonSerializationManager>(Reuse.Singleton);
            Container.Register<ILayerManager, LayerManager>(Reuse.Singleton);
            Container.Register<ScenarioManager, ScenarioManager>(Reuse.Singleton);
            Container.Register<RasterManager, RasterManager>(Reuse.Singleton);
            Container.Register<IGlDispatcher, WinGlDispatcher>(Reuse.Singleton);
            Container.Register<IGraphicApi, GlService>(Reuse.Singleton);
            Container.Register<IShaderManager, LCShaderManager>(Reuse.Singleton);
            // The hardware manager is registered under its concrete type, so only dependencies
            // typed as that class get it from this registration.
            Container.Register<AlbeDor.Hardware.Equipment.HardwareManager, AlbeDor.Hardware.Equipment.HardwareManager>(Reuse.Singleton);
            // The addressing manager and the colours map are the visualizer's own V variants from
            // its Services namespace.
            Container.Register<IAddressingManager, Services.AddressingManagerV>(Reuse.Singleton);
            Container.Register<ScheduleManager, ScheduleManager>(Reuse.Singleton);
            Container.Register<DocumentationManager, DocumentationManager>(Reuse.Singleton);
            Container.Register<IColorsMap, Services.ColorsMapV>(Reuse.Singleton);
            Container.Register<IRoomManager, RoomManager>(Reuse.Singleton);
            Container.Register<RestRequestReceiver, RestRequestReceiver>(Reuse.Singleton);
            Container.Register<ModbusTcpSlaveReceiver, ModbusTcpSlaveReceiver>(Reuse.Singleton);
            Container.Register<IVersionControlManagerEx, VersionControlManager>(Reuse.Singleton);
            Container.Register<IConverterFactory, ConverterFactory>(Reuse.Singleton);
            Container.Register<IImportSceneObject, GraphicConverter>(Reuse.Singleton);
            Container.Register<ILuminaryConverter, LuminariesConverter>(Reuse.Singleton);
            Container.Register<IPivotPointEditor, PivotPointEditor>(Reuse.Singleton);
            Container.Register<ILicenseController, Model.Licensing.LicenseController>(Reuse.Singleton);
            // The converter is always built through its parameterless constructor, whatever other
            // constructors it has.
            Container.Register<IConverter, AssimpConverter>(Made.Of(() => new AssimpConverter()), Reuse.Singleton);
            // The mode analyzer and the dialog view models below are transient: each resolve
            // returns a new instance.
            Container.Register<IModeAnalyzer, ModeAnalyzer>(Reuse.Transient);
            Container.Register<IEngineContextMenuService, EngineContextMenuService>(Reuse.Singleton);
            Container.Register<IRepositoryViewModel, RepositoryViewModel>(Reuse.Transient);
            Container.Register<IAddEntityDialogVM, AddEntityDialogVM>(Reuse.Transient);
            Container.Register<IObjectsWindowViewModel, ObjectsVM>(Reuse.Singleton);
            Container.Register<ILuminaryWindowViewModel, LuminaryWindowViewModel>(Reuse.Singleton);
            Container.Register<IScenariosDialogVM, ScenariosDialogVM>(Reuse.Transient);
            Container.Register<BackgroundTasksVM, BackgroundTasksVM>(Reuse.Transient);
            Container.Register<ProjectVM, ProjectVM>(Reuse.Transient);
            Container.Register<ProjectStatisticViewModel, ProjectStatisticViewModel>(Reuse.Transient);
            Container.Register<ProjectInfoDialogVM, ProjectInfoDialogVM>(Reuse.Transient);
            // UpdatingDialog follows the same keyed IWindow pattern as the other dialogs.
            Container.Register<IWindow, UpdatingDialog>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(UpdatingDialog));

            // Only the CDN-based update service is registered; RegisterLocalDriveUpdateService would
            // register an alternative for the same IUpdatingService.
            RegisterCdnUpdateService("AlbeDor");
        }

        /// <summary>
        /// Registers UpdateService as the singleton IUpdatingService, built from the given name
        /// alone.
        /// </summary>
        private void RegisterCdnUpdateService(string name)
        {
            // The lambda captures name. Because of singleton reuse, the service is constructed
            // once, on the first resolve.
            Container.Register<IUpdatingService, UpdateService>(Made.Of(() => new UpdateService(name)), Reuse.Singleton);
        }

        /// <summary>
        /// Registers an UpdateService built from the name and a path read from a user-scope
        /// environment variable.
        /// </summary>
        private void RegisterLocalDriveUpdateService(string name)
        {
            // The path stays empty if the lookup throws. If the variable is not set,
            // GetEnvironmentVariable returns null, and that null is passed to the constructor.
            string path = string.Empty;
            try
            {
                // Reads the variable only from the current user's environment, not from the
                // process or machine scope.
                path = Environment.GetEnvironmentVariable("LC_VELOPATH", EnvironmentVariableTarget.User);
            }
            catch (Exception ex)
            {
                // A failed lookup is only written to the console. Registration still goes ahead
                // with the empty path.
                Console.WriteLine(ex);
            }

            // The path is captured when this method runs, so later changes to the variable do not
            // affect the singleton.
            Container.Register<IUpdatingService, UpdateService>(Made.Of(() => new UpdateService(name, path)), Reuse.Singleton);
        }

        /// <summary>
        /// Fills the properties and fields of an already created property grid block from the
        /// container.
        /// </summary>
        private void ResolveProperties(IEnumerable<IBlock> blocks)
        {
            // Takes the first block whose BlockName is PropertyGrid. With no such block, including
            // an empty sequence, nothing happens.
            IBlock block = blocks.FirstOrDefault(b => b.BlockName == BlocksEnum.PropertyGrid);
            if (block != null)
            {
                // Uses the container's property and field injection on an existing object, which
                // is needed for an instance the container did not construct.
                Container.InjectPropertiesAndFields(block);
            }
        }

        /// <summary>
        /// IfUnresolved.Throw makes a missing or unresolvable registration raise an exception
        /// instead of returning null.
        /// </summary>
        public T Resolve<T>() where T : class
        {
            return Container.Resolve<T>(IfUnresolved.Throw);
        }

        /// <summary>
        /// Resolves by runtime type, for callers that only have a Type value, such as a view key.
        /// </summary>
        public object Resolve(Type serviceType)
        {
            return Container.Resolve(serviceType);
        }

        /// <summary>
        /// Returns every registration of T, keyed or unkeyed. For IBlock and IWindow that covers
        /// all of the views or dialogs registered above.
        /// </summary>
        public IEnumerable<T> ResolveMany<T>()
        {
            return Container.ResolveMany<T>();
        }
    }
}
