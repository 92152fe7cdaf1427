/*
 * Builds the Control program's object graph. Compose creates the DryIoc container and registers
 * the views, dialogs, services and view models under the interface or class they are asked for by.
 * The Resolve methods then hand objects out of that container, so Compose must run before any
 * Resolve. Singletons are built once, on first resolve, and shared; transient registrations give a
 * new object on each resolve. Views are registered under a key equal to their own type, so several
 * implementations of IBlock and IWindow can sit side by side.
 */
using System;
using System.Collections.Generic;
using DryIoc;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Control.ViewModels;
using AlbeDor.Core.Services.DrawingDataCache;
using AlbeDor.Core.Services.Importer;
using AlbeDor.Core.Services.Importer.Converters;
using AlbeDor.Core.Services.VersionControlEx;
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

namespace AlbeDor.Control
{
    /// <summary>
    /// Composition root of the Control program, in the form of the Visualizer's: one DryIoc container,
    /// and this object is the IEntityResolver the rest of the program resolves through. The Control
    /// has its own main window view model, project manager, licence controller and a video maker that
    /// makes no video, and adds the scheduler block, the scheduler dialogs and remote control.
    /// </summary>
    public class ComposingRoot : IEntityResolver
    {
        /// <summary>
        /// Null until Compose runs. Calling Compose again replaces the container, and singletons
        /// already made by the old one are not shared with the new one.
        /// </summary>
        private Container Container { get; set; }

        public void Compose()
        {
            // These rules apply to every registration: the container takes a constructor whose
            // arguments it can all resolve. After construction it fills public writable properties
            // and fields whose types it can resolve, and leaves the others at their defaults.
            Container = new Container(Rules.Default.With(FactoryMethod.ConstructorWithResolvableArguments, null, PropertiesAndFields.Auto));
            // Registered as an instance, so a service that asks for IEntityResolver gets this
            // object and resolves further objects from this same container.
            Container.RegisterInstance<IEntityResolver>(this);

            // Blocks are keyed by their view type; the main window view model takes them all
            // through ResolveMany and looks each up by its BlockName.
            Container.Register<IBlock, SceneTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(SceneTreeView));
            // Transient: each resolve of this key builds a new view.
            Container.Register<IBlock, LampsTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(LampsTreeView));
            Container.Register<IBlock, AddressLampsTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(AddressLampsTreeView));
            Container.Register<IBlock, DevicesView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(DevicesView));
            Container.Register<IBlock, ScenarioTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ScenarioTreeView));
            // The scheduler block, transient like the tree views around it.
            Container.Register<IBlock, ScheduleGroupView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ScheduleGroupView));
            Container.Register<IBlock, RastersTreeView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(RastersTreeView));
            // A singleton: one GraphicView is built, and every later resolve of its key returns
            // that same view.
            Container.Register<IBlock, GraphicView>(Reuse.Singleton, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(GraphicView));
            // No reuse is given, so the container's default applies; with Rules.Default that is
            // transient, a new view per resolve.
            Container.Register<IBlock, PropertyGridView>(made: FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(PropertyGridView));
            // The start page is a singleton, like the graphic view.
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

            // MainWindow is the only unkeyed IWindow; the interaction service finds the dialogs
            // among all IWindow registrations by their DialogOf view model.
            Container.Register<IWindow, MainWindow>(Reuse.Singleton, FactoryMethod.ConstructorWithResolvableArguments);
            // Dialogs are transient, so a new window is built each time one is asked for; a WPF
            // window cannot be shown again after it is closed.
            Container.Register<IWindow, SettingsWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(SettingsWindow));
            Container.Register<IWindow, SetColorWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(SetColorWindow));
            Container.Register<IWindow, SetColorToDeviceWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(SetColorToDeviceWindow));
            Container.Register<IWindow, ProjectInfoWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ProjectInfoWindow));
            Container.Register<IWindow, EnvironmentLightSettingsWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(EnvironmentLightSettingsWindow));
            Container.Register<IWindow, AboutWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(AboutWindow));
            Container.Register<IWindow, LicenseKeyChangedWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(LicenseKeyChangedWindow));
            Container.Register<IWindow, ErrorReportView>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ErrorReportView));
            Container.Register<IWindow, RenameEntityWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(RenameEntityWindow));
            Container.Register<IWindow, ListDialog>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ListDialog));
            Container.Register<IWindow, HotkeysWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(HotkeysWindow));
            Container.Register<IWindow, ControlsGuideWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ControlsGuideWindow));
            Container.Register<IWindow, ExceptionInfoWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ExceptionInfoWindow));
            Container.Register<IWindow, UpdateWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(UpdateWindow));
            Container.Register<IWindow, UpdatingDialog>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(UpdatingDialog));
            Container.Register<IWindow, ControlSettingsDialog>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ControlSettingsDialog));
            // The scheduler's dialogs.
            Container.Register<IWindow, ScheduleDateWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(ScheduleDateWindow));
            Container.Register<IWindow, CalendarWindow>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(CalendarWindow));
            Container.Register<IWindow, SchedulerListDialog>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(SchedulerListDialog));
            Container.Register<IWindow, SchedulerGroupEditDialog>(Reuse.Transient, FactoryMethod.ConstructorWithResolvableArguments, serviceKey: typeof(SchedulerGroupEditDialog));
            // Not keyed and registered under its own interface, so it stays out of
            // ResolveMany<IWindow>; one message window is shared.
            Container.Register<IMessageWindow, MessageWindow>(Reuse.Singleton);

            // The services below are singletons unless marked otherwise, so whatever state one
            // holds is seen by every object that received it.
            Container.Register<IFileService, FileService>(Reuse.Singleton);
            // Registered as its own class, so consumers must ask for MainWindowViewModel itself,
            // not an interface.
            Container.Register<MainWindowViewModel, MainWindowViewModel>(Reuse.Singleton);
            Container.Register<ISelection, Selection>(Reuse.Singleton);
            Container.Register<ILogicalTreeService, LogicalTreeService>(Reuse.Singleton);
            // Made.Of with a lambda makes the container call this constructor with these two
            // strings, which it could not supply by resolution.
            Container.Register<ILayoutManager, LayoutManager>(Made.Of(() => new LayoutManager("ControlDock", "ControlDefaultToolbar")), Reuse.Singleton);
            Container.Register<IEffectFactory, EffectFactory>(Reuse.Singleton);
            Container.Register<IScenarioPlayer, ScenarioPlayer>(Reuse.Singleton);
            Container.Register<MultiPlayer, MultiPlayer>(Reuse.Singleton);
            Container.Register<ITreeVMFactory, TreeVMFactory>(Reuse.Singleton);
            // A singleton, so every setting registered with it lives in one dictionary, and one
            // ProjectSettingsPath change reloads all Project settings.
            Container.Register<ISettingsService, SettingsService>(Reuse.Singleton);
            Container.Register<IGizmoProcessor, GizmoProcessor>(Reuse.Singleton);
            Container.Register<ISaveLoadSceneObject, SaveLoadSceneObject>(Reuse.Singleton);
            Container.Register<ISaveLoadMeshService, SaveLoadMeshService>(Reuse.Singleton);
            Container.Register<IInteractionService, InteractionService>(Reuse.Singleton);
            // Transient: each consumer gets its own loader instead of sharing one.
            Container.Register<IRepositoryItemLoader, RepositoryItemLoader>(Reuse.Transient);
            Container.Register<IBackgroundTaskManager, BackgroundTaskManager>(Reuse.Singleton);
            // Services that need an IVideoMaker still resolve, and they receive the Control's own
            // implementation.
            Container.Register<IVideoMaker, Services.FakeVideoMaker>(Reuse.Singleton);
            Container.Register<IProjectManager, Services.ProjectManager>(Reuse.Singleton);
            Container.Register<ISerializationManager, JsonSerializationManager>(Reuse.Singleton);
            Container.Register<ILayerManager, LayerManager>(Reuse.Singleton);
            Container.Register<ScenarioManager, ScenarioManager>(Reuse.Singleton);
            Container.Register<RasterManager, RasterManager>(Reuse.Singleton);
            Container.Register<IGlDispatcher, WinGlDispatcher>(Reuse.Singleton);
            Container.Register<IGraphicApi, GlService>(Reuse.Singleton);
            Container.Register<IShaderManager, LCShaderManager>(Reuse.Singleton);
            // Written with its full namespace and registered as the class itself; consumers ask
            // for HardwareManager directly.
            Container.Register<AlbeDor.Hardware.Equipment.HardwareManager, AlbeDor.Hardware.Equipment.HardwareManager>(Reuse.Singleton);
            Container.Register<IAddressingManager, AddressingManager>(Reuse.Singleton);
            Container.Register<ScheduleManager, ScheduleManager>(Reuse.Singleton);
            Container.Register<DocumentationManager, DocumentationManager>(Reuse.Singleton);
            Container.Register<IColorsMap, ColorsMap>(Reuse.Singleton);
            Container.Register<IRoomManager, RoomManager>(Reuse.Singleton);
            // The REST and Modbus TCP receivers are registered as their own classes and as
            // singletons, so at most one instance of each exists per container.
            Container.Register<RestRequestReceiver, RestRequestReceiver>(Reuse.Singleton);
            Container.Register<ModbusTcpSlaveReceiver, ModbusTcpSlaveReceiver>(Reuse.Singleton);
            // VersionControlManager keeps no instance state: its serializer is static, and each
            // call builds its own data. One shared instance therefore serves every caller when
            // project objects are written to and read from JSON files, zipped when asked.
            Container.Register<IVersionControlManagerEx, VersionControlManager>(Reuse.Singleton);
            Container.Register<IConverterFactory, ConverterFactory>(Reuse.Singleton);
            Container.Register<IImportSceneObject, GraphicConverter>(Reuse.Singleton);
            Container.Register<ILuminaryConverter, LuminariesConverter>(Reuse.Singleton);
            Container.Register<IPivotPointEditor, PivotPointEditor>(Reuse.Singleton);
            // The licence controller that reads the USB key; without a key it runs the demo.
            Container.Register<ILicenseController, Licensing.LicenseController>(Reuse.Singleton);
            // Made.Of pins the parameterless constructor, so the constructor rule above is not
            // used to pick one for this class.
            Container.Register<IConverter, AssimpConverter>(Made.Of(() => new AssimpConverter()), Reuse.Singleton);
            // Transient: a new analyzer per resolve.
            Container.Register<IModeAnalyzer, ModeAnalyzer>(Reuse.Transient);
            Container.Register<IEngineContextMenuService, EngineContextMenuService>(Reuse.Singleton);
            // The dialog view models from here on are mostly transient, so a dialog opened again
            // starts from a fresh view model. The objects and luminary window view models are
            // singletons and keep their state between openings.
            Container.Register<IRepositoryViewModel, RepositoryViewModel>(Reuse.Transient);
            Container.Register<IAddEntityDialogVM, AddEntityDialogVM>(Reuse.Transient);
            Container.Register<IObjectsWindowViewModel, ObjectsVM>(Reuse.Singleton);
            Container.Register<ILuminaryWindowViewModel, LuminaryWindowViewModel>(Reuse.Singleton);
            Container.Register<IScenariosDialogVM, ScenariosDialogVM>(Reuse.Transient);
            Container.Register<BackgroundTasksVM, BackgroundTasksVM>(Reuse.Transient);
            Container.Register<ProjectVM, ProjectVM>(Reuse.Transient);
            Container.Register<ProjectStatisticViewModel, ProjectStatisticViewModel>(Reuse.Transient);
            Container.Register<ProjectInfoDialogVM, ProjectInfoDialogVM>(Reuse.Transient);

            // The program name string is passed through Made.Of because the container cannot
            // resolve a plain string argument.
            Container.Register<IUpdatingService, UpdateService>(Made.Of(() => new UpdateService("AlbeDor.Control")), Reuse.Singleton);
        }

        /// <summary>
        /// IfUnresolved.Throw: a type that is not registered, or whose constructor arguments cannot
        /// be resolved, raises a DryIoc ContainerException rather than returning null.
        /// </summary>
        public T Resolve<T>() where T : class
        {
            return Container.Resolve<T>(IfUnresolved.Throw);
        }

        public object Resolve(Type serviceType)
        {
            // With no explicit setting, DryIoc's default also throws for an unresolvable type, so
            // both Resolve overloads behave alike.
            return Container.Resolve(serviceType);
        }

        /// <summary>
        /// Every registration of T, the keyed ones included.
        /// </summary>
        public IEnumerable<T> ResolveMany<T>()
        {
            // DryIoc returns a lazy sequence by default, so enumerating the result twice resolves
            // twice and builds new transient blocks or windows each time.
            return Container.ResolveMany<T>();
        }
    }
}
