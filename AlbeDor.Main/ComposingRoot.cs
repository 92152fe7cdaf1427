/*
 * Builds the application's single DryIoc container and exposes it through the IEntityResolver
 * methods at the bottom. Compose must run before anything is resolved. It creates the container,
 * registers UI blocks and windows under type keys, then rooms, model services and view models, and
 * finally the update service. It also registers this object as IEntityResolver, so resolved
 * objects can fetch further services from the same container later. The Resolve and ResolveMany
 * methods only forward to that container. The chosen reuse sets each lifetime: a Singleton entry
 * yields one shared instance per container, and a Transient entry yields a new instance per
 * request.
 */
using DryIoc;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Core.Services.Importer;
using AlbeDor.Core.Services.Importer.Converters;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Global.Enums;
using AlbeDor.Hardware.Equipment;
using AlbeDor.Hardware.Equipment.Licensing;
using AlbeDor.Model.BackgroundTasks;
using AlbeDor.Model.Interfaces.ExportProjects;
using AlbeDor.Model.Licensing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ExportProjects;
using AlbeDor.Model.Services.PivotPointEditor;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Repository;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.Model.VideoMaker;
using AlbeDor.Serialization;
using AlbeDor.UI.Desktop.WPF.Views.Blocks;
using AlbeDor.UI.Desktop.WPF.Views.Controls;
using AlbeDor.UI.Desktop.WPF.Views.Updating;
using AlbeDor.UI.Desktop.WPF.Views.Windows;
using AlbeDor.ViewModel;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.BackgroundTasks;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;
using AlbeDor.ViewModel.DialogWindows.ChangeEffect;
using AlbeDor.ViewModel.DialogWindows.ExportWindow;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.DialogWindows.Settings.ProjectInfo;
using AlbeDor.ViewModel.Render;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Main
{
	/// <summary>
	/// The same object holds all the registrations and acts as the resolver handed to the rest of
	/// the program, because Compose registers it as IEntityResolver.
	/// </summary>
	public class ComposingRoot : IEntityResolver
	{
		/// <summary>
		/// This is null until Compose runs. Each Compose call replaces it with a fresh container,
		/// so earlier registrations and singleton instances can no longer be reached through this
		/// class.
		/// </summary>
		private Container Container { get; set; }
		public void Compose()
        {
			// ConstructorWithResolvableArguments makes DryIoc pick a constructor whose parameters
			// it can all resolve. PropertiesAndFields.Auto also fills resolvable public properties
			// and fields after construction, for every registration in this container.
			Container = new Container(
				Rules.Default.With(FactoryMethod.ConstructorWithResolvableArguments,
				propertiesAndFields: PropertiesAndFields.Auto));

			#region Blocks
			// Each block is registered as IBlock under its own Type as service key, so all of them
			// can coexist for one interface. Getting a specific one from the container needs that
			// key, for example serviceKey typeof(SceneTreeView). Transient reuse gives a new view
			// per request.
			Container.Register<IBlock, SceneTreeView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(SceneTreeView)
				);
			Container.Register<IBlock, LampsTreeView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(LampsTreeView)
				);
			Container.Register<IBlock, AddressLampsTreeView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(AddressLampsTreeView)
				);
			Container.Register<IBlock, DevicesView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(DevicesView)
				);
			Container.Register<IBlock, ScenarioTreeView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ScenarioTreeView)
				);
			Container.Register<IBlock, RastersTreeView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(RastersTreeView)
				);
			// GraphicView is a Singleton, unlike most blocks around it, so every request for this
			// key returns the same view instance for the container's lifetime.
			Container.Register<IBlock, GraphicView>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(GraphicView)
				);
			Container.Register<IBlock, PropertyGridView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(PropertyGridView)
				);
			// StartPageView is the only other singleton block; the rest of this region is
			// transient.
			Container.Register<IBlock, StartPageView>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(StartPageView)
				);
			Container.Register<IBlock, ScenarioEditView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ScenarioEditView)
				);
			Container.Register<IBlock, VideoPlayer>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(VideoPlayer)
				);
			Container.Register<IBlock, RasterEditorView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(RasterEditorView)
				);
			Container.Register<IBlock, LayersView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(LayersView)
				);
			Container.Register<IBlock, PivotPointsEditorView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(PivotPointsEditorView)
				);
			Container.Register<IBlock, EngineeringView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(EngineeringView)
				);
			Container.Register<IBlock, ProjectReportView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ProjectReportView)
				);
			Container.Register<IBlock, ReportStructureView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ReportStructureView)
				);
			Container.Register<IBlock, UniversesTreeView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(UniversesTreeView)
				);
			Container.Register<IBlock, AddressMapView>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(AddressMapView)
				);
			#endregion

			#region Windows
			// MainWindow is the only IWindow registered without a key, so the keyless
			// Resolve<IWindow>() below returns it, and always the same instance.
			Container.Register<IWindow, MainWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				);
			// Keyed windows from here on are mostly singletons: each resolution of a given key
			// returns the same window object with whatever state it kept. The keyless Resolve
			// methods of this class cannot select them by key; ResolveMany<IWindow>() returns them
			// together.
			Container.Register<IWindow, SettingsWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(SettingsWindow)
				);
			Container.Register<IWindow, SetColorWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(SetColorWindow)
				);
			Container.Register<IWindow, SetColorToDeviceWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(SetColorToDeviceWindow)
				);
			Container.Register<IWindow, ProjectInfoWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ProjectInfoWindow)
				);
			Container.Register<IWindow, EnvironmentLightSettingsWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(EnvironmentLightSettingsWindow)
				);
			// AboutWindow is transient, so each request builds a new window rather than reusing
			// one.
			Container.Register<IWindow, AboutWindow>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(AboutWindow)
				);
			Container.Register<IWindow, RenameEntityWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(RenameEntityWindow)
				);
			Container.Register<IWindow, LicenseKeyChangedWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(LicenseKeyChangedWindow)
				);
			Container.Register<IWindow, EnableDisableScenarios>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(EnableDisableScenarios)
				);
			Container.Register<IWindow, AlbeDor.UI.Desktop.WPF.Views.Windows.AddEntityWindow.AddEntityDialogNew>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(AlbeDor.UI.Desktop.WPF.Views.Windows.AddEntityWindow.AddEntityDialogNew)
				);
			Container.Register<IWindow, ImportModelDialog>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ImportModelDialog)
				);
			Container.Register<IWindow, FileConflictDialog>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(FileConflictDialog)
				);
			Container.Register<IWindow, ErrorReportView>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ErrorReportView)
				);
			Container.Register<IWindow, AddClusterDialog>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(AddClusterDialog)
				);
			Container.Register<IWindow, ExportToSfxWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ExportToSfxWindow)
				);
			Container.Register<IWindow, RenderVideoView>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(RenderVideoView)
				);
			Container.Register<IWindow, AddUniverseWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(AddUniverseWindow)
				);
			Container.Register<IWindow, AddDeviceWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(AddDeviceWindow)
				);
			Container.Register<IWindow, CalendarWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(CalendarWindow)
				);
			Container.Register<IWindow, ListDialog>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ListDialog)
				);
			Container.Register<IWindow, CustomLuminaryWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(CustomLuminaryWindow)
				);
			Container.Register<IWindow, ControlsGuideWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ControlsGuideWindow)
				);
			Container.Register<IWindow, ControlSettingsDialog>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ControlSettingsDialog)
				);
			// This picker window is also transient, so every request gets its own instance.
			Container.Register<IWindow, FakeColorCtrlColorPickerWnd>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(FakeColorCtrlColorPickerWnd)
				);
			Container.Register<IWindow, ExportToLightControlDialog>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ExportToLightControlDialog)
				);
			Container.Register<IWindow, AlbeDor.UI.Desktop.WPF.Views.Windows.ChangeEffectWindow.ChangeEffectDialog>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(AlbeDor.UI.Desktop.WPF.Views.Windows.ChangeEffectWindow.ChangeEffectDialog)
				);
			Container.Register<IWindow, HotkeysWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(HotkeysWindow)
				);
			Container.Register<IWindow, ScheduleDateWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ScheduleDateWindow)
				);
			Container.Register<IWindow, SchedulerListDialog>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(SchedulerListDialog)
				);
			Container.Register<IWindow, SchedulerGroupEditDialog>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(SchedulerGroupEditDialog)
				);
			// MessageWindow is registered under its own interface with no key, so
			// Resolve<IMessageWindow>() finds it directly. It is not among the results of
			// ResolveMany<IWindow>().
			Container.Register<IMessageWindow, MessageWindow>(reuse: Reuse.Singleton); //NOTE не IWindow

			#endregion

			// This follows the same keyed IWindow pattern as the region above. Its place outside
			// the region does not affect how it is registered.
			Container.Register<IWindow, ExceptionInfoWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(ExceptionInfoWindow)
				);
			Container.Register<IWindow, UpdateWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(UpdateWindow)
				);
			Container.Register<IWindow, SetMaterialWindow>(
				reuse: Reuse.Singleton
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(SetMaterialWindow)
				);

			#region Rooms
			// Seven unkeyed Room registrations share one service type. ResolveMany<Room>() yields
			// all seven singletons, while a plain Resolve<Room>() faces several default candidates
			// instead of a single one.
			Container.Register<Room, StartRoom>(reuse: Reuse.Singleton);
			Container.Register<Room, SceneRoom>(reuse: Reuse.Singleton);
			Container.Register<Room, ScenarioRoom>(reuse: Reuse.Singleton);
			Container.Register<Room, RasterRoom>(reuse: Reuse.Singleton);
			Container.Register<Room, EngineeringRoom>(reuse: Reuse.Singleton);
			Container.Register<Room, PlayerRoom>(reuse: Reuse.Singleton);
			Container.Register<Room, DocumentationRoom>(reuse: Reuse.Singleton);
			#endregion

			#region Services
			// Most services are singletons, so any state they keep is shared by every view and
			// view model that receives them.
			Container.Register<IFileService, FileService>(reuse: Reuse.Singleton);
			Container.Register<MainWindowViewModel, MainWindowViewModel>(reuse: Reuse.Singleton);
			Container.Register<ISelection, Selection>(reuse: Reuse.Singleton);
			Container.Register<ILogicalTreeService, LogicalTreeService>(reuse: Reuse.Singleton);
			Container.Register<ILayoutManager, LayoutManager>(reuse: Reuse.Singleton);
			Container.Register<IEffectFactory, EffectFactory>(reuse: Reuse.Singleton);
			Container.Register<IScenarioPlayer, ScenarioPlayer>(reuse: Reuse.Singleton);
			Container.Register<ITreeVMFactory, TreeVMFactory>(reuse: Reuse.Singleton);
			Container.Register<ISettingsService, SettingsService>(reuse: Reuse.Singleton);
			Container.Register<IGizmoProcessor, GizmoProcessor>(reuse: Reuse.Singleton);
			// The save/load helpers are transient, so each consumer receives its own instance and
			// nothing is shared between callers.
			Container.Register<ISaveLoadSceneObject, SaveLoadSceneObject>(reuse: Reuse.Transient);
			Container.Register<ISaveLoadMeshService, AlbeDor.Core.Services.DrawingDataCache.SaveLoadMeshService>(reuse: Reuse.Transient);
			Container.Register<IInteractionService, InteractionService>(reuse: Reuse.Singleton);
			Container.Register<IRepositoryItemLoader, RepositoryItemLoader>(reuse: Reuse.Transient);
			Container.Register<IBackgroundTaskManager, BackgroundTaskManager>(reuse: Reuse.Singleton);
			Container.Register<IVideoMaker, VideoMaker>(reuse: Reuse.Singleton);
			Container.Register<IProjectManager, ProjectManager>(reuse: Reuse.Singleton);
			Container.Register<ISerializationManager, JsonSerializationManager>(reuse: Reuse.Singleton);
			Container.Register<ILayerManager, LayerManager>(reuse: Reuse.Singleton);
			// ScenarioManager and RasterManager are registered as their concrete class, so
			// consumers must ask for the class itself, not an interface.
			Container.Register<ScenarioManager, ScenarioManager>(reuse: Reuse.Singleton);
			Container.Register<RasterManager, RasterManager>(reuse: Reuse.Singleton); //RasterManager
			Container.Register<AlbeDor.ShaderEffects.Interfaces.IGlDispatcher, AlbeDor.Model.Services.GlDispatcher.WinGlDispatcher>(reuse: Reuse.Singleton);
			Container.Register< AlbeDor.ShaderEffects.Gl.IGraphicApi, AlbeDor.ShaderEffects.Gl.GlService>(reuse: Reuse.Singleton);
			Container.Register<AlbeDor.ShaderEffects.ShaderManager.IShaderManager, AlbeDor.ShaderEffects.ShaderManager.LCShaderManager>(reuse: Reuse.Singleton);
			// HardwareManager is registered under its own type only, through the single-argument
			// overload.
			Container.Register<AlbeDor.Hardware.Equipment.HardwareManager>(reuse: Reuse.Singleton);
			Container.Register<IAddressingManager, AddressingManager>(reuse: Reuse.Singleton);
			Container.Register<DocumentationManager, DocumentationManager>(reuse: Reuse.Singleton);
			Container.Register<ScheduleManager, ScheduleManager>(reuse: Reuse.Singleton);
			Container.Register<IColorsMap, ColorsMap>(reuse: Reuse.Singleton);
			Container.Register<IRoomManager, RoomManager>(reuse: Reuse.Singleton);
			Container.Register<IVersionControlManagerEx, VersionControlManager>(reuse: Reuse.Singleton);
			Container.Register<IConverterFactory, ConverterFactory>(reuse: Reuse.Singleton);
			Container.Register<IImportSceneObject, GraphicConverter>(reuse: Reuse.Singleton);
			Container.Register<ILuminaryConverter, LuminariesConverter>(reuse: Reuse.Singleton);
			Container.Register<IPivotPointEditor, PivotPointEditor>(reuse: Reuse.Singleton);
			Container.Register<ILicenseController, LicenseController>(reuse: Reuse.Singleton);
			// ModeAnalyzer is transient amid singletons, so each consumer gets a separate
			// analyzer.
			Container.Register<IModeAnalyzer, ModeAnalyzer>(reuse: Reuse.Transient);
			Container.Register<IEngineContextMenuService, EngineContextMenuService>(reuse: Reuse.Singleton);
			#endregion

			// The repository view model is transient, so each requester gets an unshared instance.
			Container.Register<IRepositoryViewModel, RepositoryViewModel>(reuse: Reuse.Transient);


			// Any constructor, property or field asking for IEntityResolver receives this root
			// and, through it, the same container. This works only because the container was
			// already created above.
			Container.RegisterInstance<IEntityResolver>(this);

			// These entries give no reuse, so they take the container's default reuse, which under
			// Rules.Default is Transient.
			Container.Register<RenderVideoDialogVM, RenderVideoDialogVM>();
			Container.Register<ExportToLightControlDialogViewModel, ExportToLightControlDialogViewModel>();
			Container.Register<ProjectStatisticViewModel, ProjectStatisticViewModel>();
			Container.Register<ProjectInfoDialogVM, ProjectInfoDialogVM>();
			Container.Register<ChangeEffectViewModel>(reuse: Reuse.Singleton);
			Container.Register<IAddEntityDialogVM, AddEntityDialogVMNew>(reuse: Reuse.Singleton);
			Container.Register<IImportModelDialogVM, ImportModelDialogVM>(reuse: Reuse.Transient);
			Container.Register<CustomLuminaryDialogVM, CustomLuminaryDialogVM>(reuse: Reuse.Transient);
			Container.Register<IObjectsWindowViewModel, ObjectsVM>(reuse: Reuse.Singleton);
			Container.Register<IImportObjectWindowViewModel, ImportObjectVM>(reuse: Reuse.Transient);
			Container.Register<ILuminaryWindowViewModel, LuminaryWindowViewModel>(reuse: Reuse.Singleton);
			Container.Register<IScenariosDialogVM, ScenariosDialogVM>(reuse: Reuse.Transient);
			Container.Register<BackgroundTasksVM, BackgroundTasksVM>(reuse: Reuse.Transient);
			Container.Register<RenderTaskComposerVM, RenderTaskComposerVM>(reuse: Reuse.Transient);
			Container.Register<ProjectVM, ProjectVM>(reuse: Reuse.Transient);
			// The four repositories are told apart by string keys. The keys must match exactly the
			// keys passed to Parameters.Of in the category registrations below; a different
			// spelling leaves that constructor parameter without a match.
			Container.Register<ICategoryRepositoryViewModel, AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories.EquipRepositoryViewModel>(reuse: Reuse.Transient, serviceKey: "equip");
			Container.Register<ICategoryRepositoryViewModel, AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories.UserEquipRepositoryViewModel>(reuse: Reuse.Transient, serviceKey: "user");
			Container.Register<ICategoryRepositoryViewModel, AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories.OnSceneRepositoryViewModel>(reuse: Reuse.Transient, serviceKey: "onscene");
			Container.Register<ICategoryRepositoryViewModel, AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories.FavouritesRepositoryViewModel>(reuse: Reuse.Transient, serviceKey: "favourites");
			// Parameters.Of binds the constructor parameter of type ICategoryRepositoryViewModel
			// to the "equip" registration, so AddEquipmentCategoryViewModel receives a new
			// EquipRepositoryViewModel. The four category entries are unkeyed, so
			// ResolveMany<BaseAddCategoryViewModel>() gives one of each, and each is paired with
			// its own keyed repository.
			Container.Register<BaseAddCategoryViewModel, AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories.AddEquipmentCategoryViewModel>(reuse: Reuse.Transient, made: Made.Of(parameters: Parameters.Of.Type<AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories.ICategoryRepositoryViewModel>(serviceKey: "equip")));
			Container.Register<BaseAddCategoryViewModel, AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories.AddUserEquipmentCategoryViewModel>(reuse: Reuse.Transient, made: Made.Of(parameters: Parameters.Of.Type<AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories.ICategoryRepositoryViewModel>(serviceKey: "user")));
			Container.Register<BaseAddCategoryViewModel, AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories.AddOnSceneCategoryViewModel>(reuse: Reuse.Transient, made: Made.Of(parameters: Parameters.Of.Type<AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories.ICategoryRepositoryViewModel>(serviceKey: "onscene")));
			Container.Register<BaseAddCategoryViewModel, AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories.AddFavouritesCategoryViewModel>(reuse: Reuse.Transient, made: Made.Of(parameters: Parameters.Of.Type<AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories.ICategoryRepositoryViewModel>(serviceKey: "favourites")));
			// LuminaryViewModel is a concrete singleton, shared by everything that depends on it.
			Container.Register<LuminaryViewModel>(reuse: Reuse.Singleton);
			Container.Register<IProjectExporter, ProjectExporter>(reuse: Reuse.Singleton);

			// The updating dialog is a transient keyed window, so each request creates a fresh
			// dialog.
			Container.Register<IWindow, UpdatingDialog>(
				reuse: Reuse.Transient
				, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments)
				, serviceKey: typeof(UpdatingDialog)
				);

			// This runs last, so the update service is registered after every other registration,
			// using the application name from Global.Helper.
			RegisterCdnUpdateService(Global.Helper.ApplicationName);
		}

		/// <summary>
		/// This registers the update service through the single-argument UpdateService constructor,
		/// using the given application name.
		/// </summary>
		private void RegisterCdnUpdateService(string name)
		{
			// Made.Of with a lambda makes the expression the factory, so the container does not
			// pick a constructor here. The name is captured by the closure. With Singleton reuse,
			// construction happens once, on the first request.
			Container.Register<IUpdatingService, UpdateService>(Made.Of(() => new UpdateService(name)), reuse: Reuse.Singleton);
		}

		/// <summary>
		/// This is an alternative update registration that adds a path read from the environment.
		/// Compose calls only the CDN variant; calling both would leave two unkeyed
		/// IUpdatingService registrations.
		/// </summary>
		private void RegisterLocalDriveUpdateService(string name)
		{
			// path starts empty and keeps that value when the read below throws.
			var path = string.Empty;
            try
            {
                // This reads the user-level environment variable. GetEnvironmentVariable returns
                // null when the variable is not set, so path can end up null rather than empty.
                path = Environment.GetEnvironmentVariable("LC_VELOPATH", EnvironmentVariableTarget.User);
            }
            catch (Exception ex)
            {
                // The exception is only written to the console; registration still goes ahead with
                // path unchanged.
                Console.WriteLine(ex);
            }
			
			// path is captured as it is after the read attempt, and the singleton is built from it
			// on first request.
			Container.Register<IUpdatingService, UpdateService>(Made.Of(() => new UpdateService(name, path)), reuse: Reuse.Singleton);
		}

		/// <summary>
		/// This fills container-resolvable properties and fields of an existing GraphicView
		/// instance without creating a new one.
		/// </summary>
		private void ResolveProperties(IEnumerable<IBlock> blocks)
		{
			// FirstOrDefault picks only the first block whose BlockName is GraphicView; any later
			// match is ignored. blocks must not be null, because it is enumerated here.
			var graphicView = blocks.FirstOrDefault(b => b.BlockName == BlocksEnum.GraphicView);
			if (graphicView != null)
			{
				// This is skipped when no block matched, so a list without a GraphicView leaves
				// all blocks untouched.
				Container.InjectPropertiesAndFields(graphicView);
			}
		}

        /// <summary>
        /// This is keyless, so it reaches only unkeyed registrations such as MainWindow or
        /// IEntityResolver. Called before Compose, it fails because Container is still null.
        /// </summary>
        public T Resolve<T>()
            where T : class
        {
            return Container.Resolve<T>();
        }

        /// <summary>
        /// This is the non-generic form, for service types known only at run time; it has the same
        /// keyless limits as Resolve&lt;T&gt;.
        /// </summary>
        public object Resolve(Type serviceType)
        {
            return Container.Resolve(serviceType);
        }
        /// <summary>
        /// This returns every registration of T, including keyed ones. For example,
        /// ResolveMany&lt;IBlock&gt;() yields the singleton GraphicView and StartPageView alongside
        /// new instances of the transient blocks.
        /// </summary>
        public IEnumerable<T> ResolveMany<T>()
        {
            return Container.ResolveMany<T>();
        }
    }

}
