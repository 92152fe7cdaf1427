/*
 * Connects the scene-object model to the rendering Engine. Objects are registered with fresh ids,
 * their mesh instances and light sources are pushed into the engine, and events are raised after
 * adds, removes, transforms and show/hide. A map from engine instance id back to the owning entity
 * serves picking and selection. Every mesh and material sent to the engine is also stored in
 * ResourceCache, so that after a device loss a new Engine can be refilled from the cache and the
 * object list. Bulk engine changes pause rendering with StopEngine and resume it only if it was
 * running and _isEngineCanBeStarted allows it.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.CameraManagement.Layouts;
using AlbeDor.Engine3D.Core;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Exceptions;
using AlbeDor.Model.Services;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Utils;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.Serialization;
using AlbeDor.Engine3D.VCL.Base;
using NLog;
using System.Diagnostics;
using System.Drawing;
using System.Numerics;
using WPFColor = System.Windows.Media.Color;

namespace AlbeDor.Model.LT {
	public class SceneManager : BaseLCObjectsManager, IDisposable, ISceneManager {
		/// <summary>
		/// Keys are ResourceData.InstanceId values and values are the entity that owns that
		/// resource. After construction, every read and write happens under _objectLock.
		/// </summary>
		private readonly Dictionary<int, LCSceneEntity> _instanceIdBySceneEntity;
		private readonly ISaveLoadSceneObject _saveLoadSceneObject;
		/// <summary>
		/// Null when the settings service returns something other than ApplicationSettings, because
		/// of the as-cast.
		/// </summary>
		private readonly ApplicationSettings? _applicationSettings;

		private LCSceneObject? _objectToAdd;
		private LCSceneObject? _attachObject;
		/// <summary>
		/// While false, StartEngine does nothing. It starts false, AddResources and
		/// RemoveAllObjects clear it for their duration, and AddObjectInstancesToEngine sets it to
		/// true.
		/// </summary>
		private bool _isEngineCanBeStarted;
		private LCSceneObject? _lastInstanceUnderCursor;
		private Project? _currentProject;

		public event EventHandler<UpdateObjectsEventArgs>? ObjectsUpdated;
		public event EventHandler? ObjectsShowed;
		public event EventHandler? ObjectsHid;
		public event EventHandler? AttachObjectChanged;
		public event Action<LCSceneObject>? LastInstanceUnderCursorChanged;
		public event EventHandler? ObjectsTransformed;
		public event Action? CameraPositionChanged;
		public event Action<bool>? IsTransformStateChanged;
		public event EventHandler<CursorChangeEventArgs>? EngineCursorChanged;
		private readonly object _objectLock = new();
		private readonly Logger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Subscribes to the engine's events at once, so camera, cursor and device-removed
		/// notifications reach this manager from the start. The resource cache and instance map
		/// start empty.
		/// </summary>
		public SceneManager(Engine engine, ISaveLoadSceneObject saveLoadSceneObject, ISettingsService settingsService) {
			Engine = engine ?? throw new ArgumentNullException(nameof(engine));
			SubscribeOnEngineEvents();
			_applicationSettings = settingsService.GetSettings(SettingsType.Application) as ApplicationSettings;

			ResourceCache = new ResourceCache();
			_instanceIdBySceneEntity = new Dictionary<int, LCSceneEntity>();
			_saveLoadSceneObject = saveLoadSceneObject;
		}
		public Project? CurrentProject {
			get => _currentProject;
			// Also pushes the project's path to the engine, using an empty path when the project
			// is null.
			private set {
				_currentProject = value;
				Engine.SetProjectPath(_currentProject == null ? string.Empty : _currentProject.Path);
			}
		}

		/// <summary>
		/// Rebuilds the engine after device loss. Window handle, configuration, lights, services,
		/// behaviour, layout, render size and visual components are all read from the old engine
		/// first, because Engine is replaced below. Resources and objects are restored before the
		/// layout is applied, light is recalculated and rendering starts. The final resize
		/// reapplies the old render size, so a width of 1280.6 becomes 1280 through the int cast.
		/// </summary>
		private void OnDeviceRemoved() {
			var wHandle = Engine.GetWindowHandle();
			var engineConfiguration = Engine.GetConfiguration();
			var lightSettings = Engine.GetLightSettings();
			var settingService = Engine.GetSettingService();
			var backgroundTaskManager = Engine.GetBackgroundTaskManager();
			var behavior = Engine.GetBehavior();

			// Must run before Engine is reassigned, because it detaches handlers from whatever
			// Engine refers to at that moment. Otherwise the old instance would keep calling into
			// this manager.
			UnsubscribeOnEngineEvents();
			Engine.UpdateViewPortSettings();
			var currentLayout = Engine.GetCurrentViewPortLayout();
			var renderSize = Engine.GetRenderSize();
			var visualComponents = Engine.GetVisualComponents().ToList();
			foreach (var item in visualComponents) {
				Engine.UnregisterVisualComponent(item);
			}

			// The new instance gets the handlers only because SubscribeOnEngineEvents runs after
			// this assignment.
			Engine = new Engine(engineConfiguration, settingService, backgroundTaskManager, lightSettings, true);
			SubscribeOnEngineEvents();

			// The visual components were unregistered from the old engine above and are moved here
			// unchanged.
			Engine.RegisterVisualComponents(visualComponents);
			Engine.SetWindow(wHandle, out var resMsg);
			Engine.SetEngineBehaviors(behavior);
			// Replays cached meshes and materials and every object in the list into the new
			// engine. Ids and the instance map stay valid because the objects themselves are
			// unchanged.
			RestoreResources();
			Engine.SetViewPortLayout(currentLayout);
			Engine.RecalculateLight();
			Engine.Redraw();
			Engine.StartRendering();
			ResizeEngine((int)renderSize.X, (int)renderSize.Y);
		}

		private void SubscribeOnEngineEvents() {
			Engine.CameraPositionChanged += OnCameraPositionChanged;
			Engine.DeviceRemoved += OnDeviceRemoved;
			Engine.CursorChanged += OnEngineCursorChanged;
		}
		private void UnsubscribeOnEngineEvents() {
			Engine.CameraPositionChanged -= OnCameraPositionChanged;
			Engine.DeviceRemoved -= OnDeviceRemoved;
			Engine.CursorChanged -= OnEngineCursorChanged;
		}

		/// <summary>
		/// Forwards the engine's sender and arguments as they are, so subscribers see the engine,
		/// not this manager, as sender.
		/// </summary>
		private void OnEngineCursorChanged(object? sender, CursorChangeEventArgs e) {
			EngineCursorChanged?.Invoke(sender, e);
		}

		private void OnCameraPositionChanged() {
			CameraPositionChanged?.Invoke();
		}
		/// <summary>
		/// Changed only by StartTransformation and EndTransformation.
		/// </summary>
		public bool IsTransformState { get; private set; }

		/// <summary>
		/// OnDeviceRemoved assigns a new instance here.
		/// </summary>
		public Engine Engine { get; set; }

		/// <summary>
		/// Mirrors every mesh and material sent through AddResources. RestoreResources, saving and
		/// ClearProject read from it.
		/// </summary>
		public ResourceCache ResourceCache { get; }

		public LCSceneObject? ObjectToAdd {
			get => _objectToAdd;
			set {
				// Assigning the current value again raises nothing.
				if (_objectToAdd == value) return;
				_objectToAdd = value;
				AttachObjectChanged?.Invoke(_objectToAdd, EventArgs.Empty);
			}
		}
		public LCSceneObject? AttachObject {
			get => _attachObject;
			set {
				// Assigning the current value again raises nothing. Otherwise AttachObjectChanged
				// fires with the new value as sender.
				if (_attachObject == value) return;
				_attachObject = value;
				AttachObjectChanged?.Invoke(_attachObject, EventArgs.Empty);
			}
		}

		public LCSceneObject? LastInstanceUnderCursor {
			get => _lastInstanceUnderCursor;
			// No equality check, so each assignment raises LastInstanceUnderCursorChanged,
			// including for the same object or null.
			set {
				_lastInstanceUnderCursor = value;
				LastInstanceUnderCursorChanged?.Invoke(_lastInstanceUnderCursor);
			}
		}

		/// <summary>
		/// Packs the four arguments into one Behavior and hands it to the engine in a single call.
		/// </summary>
		public void SetEngineBehaviors(bool primary3DGridVisible,
										 Light lightOnOff,
										 ViewportsLayoutType viewportsLayoutType,
										 AmbientAndDirectionalLight ambientAndDirectionalLight) {
			var behavior = new Behavior() {
				Primary3DGridVisible = primary3DGridVisible,
				ShowArtificialLights = lightOnOff,
				ViewportsLayoutType = viewportsLayoutType,
				ShowAmbientLights = ambientAndDirectionalLight
			};
			Engine.SetEngineBehaviors(behavior);
		}

		public void RestoreDefaultViewportSettings() {
			Engine.RestoreDefaultViewportSettings();
		}


		/// <summary>
		/// A scene entity gets ids for itself, every resource it holds and all of its descendants,
		/// recursively. Any other object gets only an id, plus a name if it has none. parentId is
		/// used only for naming.
		/// </summary>
		public void RegisterObject(LCObject obj, int parentId = 0) {
			if (obj is LCSceneEntity sceneNode) {
				RegisterObjectAndChild(sceneNode, parentId);
				return;
			}

			SetIdAndName(obj, parentId);
		}

		/// <summary>
		/// Maps engine instance ids to distinct entities. Unknown ids are skipped, and ids of the
		/// same entity collapse through TryAdd on its Id. For example, ids 5 and 6 both owned by
		/// entity 12 yield one entry.
		/// </summary>
		public IEnumerable<LCSceneEntity> GetSceneObjectsIdByInstanceId(IEnumerable<int> instanceIds) {
			var parents = new Dictionary<int, LCSceneEntity>();
			foreach (var id in instanceIds) {
				var sceneObject = GetSceneObjectByInstanceId(id);
				if (sceneObject != null) {
					parents.TryAdd(sceneObject.Id, sceneObject);
				}
			}
			return parents.Values;
		}
		public void SetLampColors(Vector4[] colors) {
			Engine.SetLampColors(colors);
		}
		public void UpdateLampColorId(List<LCLamp> lamps, Vector4[] colors) {
			var lightSources = Helper.ToLightSources(lamps);
			Engine.UpdateLampColorIds(lightSources, colors);
		}

		public void AddResources(LCModelData modelData) {
			AddResources(modelData.Meshes, modelData.Materials);
		}
		/// <summary>
		/// Rendering is paused while each mesh and material is sent to the engine and the cache,
		/// and null lists are skipped. It restarts only if StopEngine reported it was running.
		/// </summary>
		public void AddResources(List<LCMesh> meshes, List<LCMaterial> materials) {
			_isEngineCanBeStarted = false;
			var wasRunning = StopEngine();
			if (meshes != null) {
				foreach (var lcMesh in meshes) {
					Engine.AddMeshResource(lcMesh);
					ResourceCache.AddMesh(lcMesh);
				}
			}
			if (materials != null) {
				foreach (var lcMaterial in materials) {
					Engine.AddMaterial(lcMaterial);
					ResourceCache.AddMaterial(lcMaterial);
				}
			}
			_isEngineCanBeStarted = true;
			if (wasRunning) {
				StartEngine();
			}
		}

		/// <summary>
		/// Used by OnDeviceRemoved on a freshly built engine. It touches neither the object list
		/// nor the instance map and raises no ObjectsUpdated. With isAllObjects false, scene
		/// entities are expanded to their descendants again.
		/// </summary>
		private void RestoreResources() {
			var sw = Stopwatch.StartNew();
			LogManager.GetCurrentClassLogger().Info("Restore resources to Engine started");
			foreach (var lcMesh in ResourceCache.GetMeshes()) {
				Engine.AddMeshResource(lcMesh);
			}
			foreach (var lcMaterial in ResourceCache.GetMaterials()) {
				Engine.AddMaterial(lcMaterial);
			}

			var objs = GetPrimitives<LCObject>().ToArray();

			AddObjectInstancesToEngine(objs, false);
			var logger = LogManager.GetCurrentClassLogger();
			logger.Info($"Restore resources to Engine finished {sw.Elapsed.TotalSeconds}");
		}
		/// <summary>
		/// Добавить объекты в существующую сцену
		/// </summary>
		public override void AddObjects(params LCObject?[] objects) {
			// Null or empty input does nothing. The engine receives the objects first, including
			// the descendants of each entity. Then the list and the instance map are updated, and
			// subscribers get the items that AddRangeToLcObjectsList returned.
			if (objects == null || objects.Length == 0) return;
			var engineData = AddObjectInstancesToEngine(objects);
			List<LCObject> itemsChanged;
			// The object list and the instance-id dictionary are changed under _objectLock, as on
			// removal.
			lock (_objectLock) {
				itemsChanged = AddRangeToLcObjectsList(engineData.ToArray());
				AddInstancesToDictionary(itemsChanged.OfType<LCSceneEntity>());
			}
			OnObjectsUpdated(itemsChanged, InformAction.Add);
		}

		/// <summary>
		/// Проверить можно ли удалить объекты. 
		/// </summary>		
		public override bool CanRemoveObjects(params LCObject[] objects) {
			// Removal is allowed when at least one object is not a Layer, or at least one layer
			// has no instances. Even then it is refused if the set contains ObjectToAdd or
			// AttachObject. A set made only of non-empty layers, or an empty array, returns false.
			var layers = objects.OfType<Layer>().ToList();
			var emptyLayers = layers.Where(a => !a.Instances.Any()).ToList();
			if (objects.Except(layers).Any() || emptyLayers.Any()) {
				return !objects.Contains(ObjectToAdd) && !objects.Contains(AttachObject);
			}
			return false;
		}

		/// <summary>
		/// Удаление объектов из сцены
		/// </summary>
		public override void RemoveObjects(LCObject[] objects) {
			// Clears ObjectToAdd before anything else. Entities are expanded to all descendants,
			// and that flattened set is taken out of the list, the instance map and the engine,
			// then reported with InformAction.Remove.
			if (objects == null || !objects.Any()) return;
			ObjectToAdd = null;
			var engineData = GetEngineModels(objects!);
			lock (_objectLock) {
				RemoveRangeFromLcObjectsList(engineData.OriginalData.ToArray());
				RemoveInstancesFromDictionary(engineData.OriginalData.OfType<LCSceneEntity>());
			}
			RemoveInstances(engineData);
			OnObjectsUpdated(engineData.OriginalData.ToList(), InformAction.Remove);
		}

		/// <summary>
		/// Writes each transform into the model first, then pushes the objects and all their
		/// descendants to the engine, and raises ObjectsTransformed once at the end.
		/// </summary>
		public void TransformObjects(Dictionary<LCSceneObject, Transforms> transformsBySceneObject) {
			foreach (var (obj, resultTransforms) in transformsBySceneObject) {
				obj.Position = resultTransforms.Position;
				obj.Orientation = resultTransforms.Orientation;
			}
			TransformEngineObjects(transformsBySceneObject.Keys);
			OnObjectsTransformed();
		}
		public void TransformPivots(Dictionary<LCSceneObject, Transforms> transformsBySceneObject) {
			foreach (var (obj, resultTransforms) in transformsBySceneObject) {
				obj.PivotPoint.Position = resultTransforms.Position;
				obj.PivotPoint.Orientation = resultTransforms.Orientation;
			}
			TransformEngineObjects(transformsBySceneObject.Keys);
			OnObjectsTransformed();
		}
		/// <summary>
		/// Item1 is applied to the object itself and Item2 to its pivot point.
		/// </summary>
		public void TransformObjectsAndPivots(Dictionary<LCSceneObject, Tuple<Transforms, Transforms>> transformsBySceneObject) {
			foreach (var (obj, transformTuple) in transformsBySceneObject) {
				obj.Position = transformTuple.Item1.Position;
				obj.Orientation = transformTuple.Item1.Orientation;
				obj.PivotPoint.Position = transformTuple.Item2.Position;
				obj.PivotPoint.Orientation = transformTuple.Item2.Orientation;
			}
			TransformEngineObjects(transformsBySceneObject.Keys);
			OnObjectsTransformed();
		}
		/// <summary>
		/// Sends the objects' current mesh instances and lights back to the engine without
		/// rebuilding voxels, then raises ObjectsShowed. No visibility flag is changed here.
		/// </summary>
		public void ShowObjects(IEnumerable<LCSceneObject> objects) {
			UpdateEngineInstances(objects, false, false);
			OnObjectsShowed();
		}
		public void HideObjects(IEnumerable<LCSceneObject> objects) {
			UpdateEngineInstances(objects, false, false);
			OnObjectsHid();
		}

		/// <summary>
		/// A caller's array is reused without copying when it is already an LCObject[]. An empty
		/// input returns before rendering is paused. onlyLights skips the mesh update, light
		/// sources are always updated, and rebuildVoxels is passed on to the engine.
		/// </summary>
		public void UpdateEngineInstances(IEnumerable<LCSceneObject> objects, bool onlyLights = false, bool rebuildVoxels = false) {
			var arrayObjs = objects as LCObject[] ?? objects.Cast<LCObject>().ToArray();
			if (arrayObjs.Length == 0) return;
			var wasRunning = StopEngine();
			var engineData = GetEngineModels(arrayObjs);
			if (!onlyLights) {
				Engine.UpdateMeshInstances(engineData.Instances.SelectMany(x => x.Value).ToList());
			}
			Engine.UpdateLightSources(engineData.Nodes, engineData.LightSources, rebuildVoxels);
			if (wasRunning) {
				StartEngine();
			}
		}

		/// <summary>
		/// Удалить все объекты из сцены
		/// </summary>
		public override void RemoveAllObjects() {
			// Leaves transform mode first. Then it clears each scene object, the object list, the
			// engine, the instance map and the resource cache, and raises ObjectsUpdated with null
			// items and RemoveAll. The finally block restores the start flag even if a step
			// throws, but rendering is not restarted here.
			EndTransformation();

			try {
				_isEngineCanBeStarted = false;
				GetPrimitives<LCSceneObject>().ForEach((LCSceneObject x) => { x.Clear(); });
				ClearLcObjectsList();
				Engine.Clear();
				lock (_objectLock) {
					_instanceIdBySceneEntity.Clear();
				}

				ResourceCache.ClearCache();
				OnObjectsUpdated(null, InformAction.RemoveAll);
			} finally {
				_isEngineCanBeStarted = true;
			}
		}

		/// <summary>
		/// Начать трансформации
		/// </summary>
		public void StartTransformation() {
			// Does nothing when already transforming, so the engine call and the event happen only
			// on a real change.
			if (IsTransformState) return;
			IsTransformState = true;
			Engine.BeginTransformation();
			IsTransformStateChanged?.Invoke(IsTransformState);
		}

		/// <summary>
		/// Завершить трансформации
		/// </summary>
		public void EndTransformation() {
			// Does nothing when not transforming, so the engine call and the event happen only on
			// a real change.
			if (!IsTransformState) return;
			IsTransformState = false;
			Engine.EndTransformation();
			IsTransformStateChanged?.Invoke(IsTransformState);
		}

		public void CameraToBoundingBox(BoundingBox bb, PositioningTypes positioningType, bool startMagnify = true) {
			ViewPort viewPort = Engine.CurrentViewPort;
			var boundingBox = bb;
			// Only in Positioning mode does a zero box mean the whole scene. Other modes use the
			// given box as is.
			if (positioningType == PositioningTypes.Positioning && bb == BoundingBox.Zero) {
				boundingBox = Engine.GetSceneBounds();
				// If the scene bounds measure exactly 1000 on every axis, a box from -2 to 2 on
				// each axis is used instead.
				if (boundingBox.GetSize().Equals(new Vector3(1000, 1000, 1000))) {
					boundingBox = new BoundingBox(new Vector3(-2, -2, -2), new Vector3(2, 2, 2));
				}
			}
			// Receives a local copy by ref, so the caller's bb is never modified.
			viewPort.SetBestView(ref boundingBox, positioningType);
			if (startMagnify) {
				viewPort.StartMagnificator();
			}
		}

		public void CameraToObject(LCSceneObject? obj, PositioningTypes positioningType, bool startMagnify = true) {
			if (obj == null) return;
			var boundingBox = obj.GetBoundingBox();
			CameraToBoundingBox(boundingBox, positioningType, startMagnify);
		}

		/// <summary>
		/// Copies the camera's fields into the viewport settings and raises RaiseSettingsLoaded
		/// last, so listeners see a complete set of values.
		/// </summary>
		public void UpdateCamera(Camera camera) {
			Engine.CurrentViewPort.GetSettings().FillMode.Value = camera.FillMode;
			Engine.CurrentViewPort.GetSettings().ViewType.Value = camera.CameraViewType;
			Engine.CurrentViewPort.GetSettings().CameraType.Value = camera.Type;
			SetCameraFromTo(camera.From, camera.To);
			Engine.CurrentViewPort.GetSettings().RaiseSettingsLoaded();
		}

		private void SetCameraFromTo(Vector3 from, Vector3 to) {
			Engine.CurrentViewPort.GetSettings().CameraFrom.Value = from;
			Engine.CurrentViewPort.GetSettings().CameraTo.Value = to;
		}

		public System.Drawing.Bitmap GetScreenCapture(int waitTimeout) {
			return Engine.GetFinalBufferScreenCapture(waitTimeout);
		}

		public Bitmap MakeScreenCapture(int width, int height, int timeout) {
			return Engine.GetActiveViewportSceneScreenCapture(width, height, timeout);
		}

		/// <summary>
		/// The result is used by callers as "was running" to decide whether to restart afterwards.
		/// </summary>
		public bool StopEngine() {
			return Engine.StopRendering();
		}

		public void StartEngine() {
			if (!_isEngineCanBeStarted) return;
			Engine.StartRendering();
		}

		public void ResizeEngine(int sizeX, int sizeY) {
			Engine.Resize(sizeX, sizeY);
		}

		/// <summary>
		/// Snapshots the current viewport's camera. The camera gets an id through RegisterObject,
		/// but it is not added to the object list. Its name is then always replaced by one
		/// generated from "Camera".
		/// </summary>
		public Camera GenerateCamera() {
			var from = Engine.CurrentViewPort.GetCurrentCameraLookFrom();
			var to = Engine.CurrentViewPort.GetCameraLookTo();
			var cameraType = Engine.CurrentViewPort.GetCameraType();
			var cameraViewType = Engine.CurrentViewPort.GetViewType();
			var fillMode = Engine.CurrentViewPort.GetFillMode();
			var camera = new Camera {
				From = from,
				To = to,
				Type = cameraType,
				CameraViewType = cameraViewType,
				FillMode = fillMode
			};
			RegisterObject(camera, 0);
			camera.Name = GetNewName("Camera", 0, null, true);
			return camera;
		}

		/// <summary>
		/// Получить спецификацию по всей сцене
		/// Dictionary<LCLamp,int> .Key - первый объект данного типа .Value - количество
		/// </summary>
		public Dictionary<LCLamp, int> GetProjectSpecification(bool includeOnlyVisible = false) {
			// Groups lamps by vendor lamp name, or only visible lamps when the flag is set. Each
			// group's first lamp is the key and the group size is the value. For example, three
			// lamps named A and two named B give two entries, with counts 3 and 2.
			var groups = GetPrimitives<LCLamp>(x => includeOnlyVisible == false || x.IsVisible)
																			.ToList()
																			.GroupBy(x => x.LampDescriptor.Vendor.LampName);
			Dictionary<LCLamp, int> lampSpecification = new();
			foreach (var group in groups) {
				var lamp = group.FirstOrDefault();
				if (lamp != null)
					lampSpecification.Add(lamp, group.Count());
			}
			return lampSpecification;
		}
		/// <summary>
		/// Throws LoadException before anything is added when the loaded set holds no Project.
		/// Unlike LoadSceneObjects, it sends no geometry or materials to the engine.
		/// </summary>
		public void LCSLoadProjectData(string projectFilePath, bool isNewProjectFormat) {
			var saveLoadDto = _saveLoadSceneObject.LCSLoadProject(projectFilePath, this, isNewProjectFormat, true);

			var project = (Project)saveLoadDto.SaveLoadObjects.FirstOrDefault(x => x is Project);

			if (project == null) throw new LoadException("The project object can not be null.");
			AddObjects(saveLoadDto.SaveLoadObjects.OfType<LCObject>().ToArray());
			CurrentProject = project;
		}
		/// <summary>
		/// Returns false when the loader reported an error or adding objects threw. A failure while
		/// adding resources is only logged and does not change the result. With the new format, the
		/// cache change flags are reset before objects are added.
		/// </summary>
		public bool LoadSceneObjects(string projectFilePath, bool isNewProjectFormat) {
			var hasError = false;
			var saveLoadDto = _saveLoadSceneObject.LoadSceneObject(projectFilePath, this, isNewProjectFormat, true, out hasError);

			var project = (Project)saveLoadDto.SaveLoadObjects.FirstOrDefault(x => x is Project);

			if (project == null) throw new LoadException("The project object can not be null.");
			try {
				AddResources(saveLoadDto.Geometry, saveLoadDto.Materials);
			} catch (Exception ex) {
				_logger.Error(ex);
			}

			try {
				if (isNewProjectFormat) {
					ResourceCache.IsMaterialsChanged = false;
					ResourceCache.IsMeshesChanged = false;
				}
				AddObjects(saveLoadDto.SaveLoadObjects.OfType<LCObject>().ToArray());
				// Pushes invisible root lamps and invisible cluster instances to the engine after
				// they have been added.
				HideObjects();
				CurrentProject = project;
			} catch (Exception ex) {
				_logger.Error(ex);
				hasError = true;
			}
			return !hasError;
		}
		public ProjectInfo? LoadProjectInfo(string projectFilePath) {
			return _saveLoadSceneObject.LoadProjectInfo(projectFilePath, true, true);
		}
		/// <summary>
		/// Clears the base object list, makes Project.Default current and adds it as an object, so
		/// it reaches the list and ObjectsUpdated.
		/// </summary>
		public Project CreateNewEmptyProject() {
			ClearLcObjectsList();
			CurrentProject = Project.Default;
			AddObjects(CurrentProject);
			return CurrentProject;
		}
		/// <summary>
		/// The object set is built once and used for three writes: lamp data first, then the
		/// resource cache, then the scene file named after the project plus ".lcdz".
		/// </summary>
		public void SaveSceneObjects(string projectFolderPath, bool autoSave) {
			var projectFileName = CurrentProject.Name + ".lcdz";
			var sceneObjects = GetSceneObjectsForSave();

			_saveLoadSceneObject.SaveLampsData(sceneObjects.OfType<LCLamp>(), projectFolderPath);
			_saveLoadSceneObject.SaveResourceCache(sceneObjects.OfType<LCSceneEntity>().ToArray(), ResourceCache, projectFolderPath, autoSave);
			_saveLoadSceneObject.SaveSceneObject(sceneObjects.ToArray(), projectFolderPath, projectFileName, true);
		}

		public void SaveSceneObjectsOnly(string projectFolderPath) {
			var projectFileName = CurrentProject.Name + ".lcdz";
			var sceneObjects = GetSceneObjectsForSave();

			_saveLoadSceneObject.SaveSceneObject(sceneObjects.ToArray(), projectFolderPath, projectFileName, true);
		}

		public void SelectSceneObjects(List<LCSceneObject> sceneObjects) {
			// A null or empty selection clears the engine selection.
			if (sceneObjects == null || sceneObjects.Count == 0) {
				Engine.ClearSelection();
				return;
			}
			// One id list is built per selected object, holding the instance ids of every
			// LCSceneEntity that GetAllLCObjects returns for it. When outlining is disabled, the
			// selection is cleared instead.
			if (_applicationSettings.SelectionOutliningEnabled) {
				List<List<int>> allIds = new List<List<int>>();
				foreach (var obj in sceneObjects) {
					List<int> ids = new List<int>();
					foreach (var sceneEntity in obj.GetAllLCObjects<LCSceneEntity>()) {
						foreach (var resource in sceneEntity.ResourceDataList) {
							ids.Add(resource.InstanceId);
						}
					}
					allIds.Add(ids);
				}


				Engine.SelectMeshInstances(allIds);
			} else Engine.ClearSelection();
		}
		public void SetUseFakeColors(bool useFakeColors) {
			Engine.SetUseFakeColors(useFakeColors);
		}
		public string GetLightIntensityUnderCursor() {
			return Engine.GetPickedLightIntensity();
		}

		/// <summary>
		/// Deletes files no longer referenced in three project folders, judged from the current
		/// cache and lamps.
		/// </summary>
		public void ClearProject(string projectFolderPath) {
			ClearMeshes(projectFolderPath);
			ClearTextures(projectFolderPath);
			ClearLuminariesData(projectFolderPath);
		}

		/// <summary>
		/// Keeps the materials data file plus one "&lt;meshId&gt;.lcez" file per cached mesh. For
		/// example, ids 3 and 7 keep 3.lcez and 7.lcez.
		/// </summary>
		private void ClearMeshes(string projectFolderPath) {
			HashSet<string> usedFilePathes = new HashSet<string>();
			var meshFolderPath = LCFileManager.GetMeshesFolderPath(projectFolderPath);
			usedFilePathes.Add(Path.Combine(meshFolderPath, LCFileManager.GetMaterialsDataFilePath(projectFolderPath)));
			foreach (int meshId in ResourceCache.Meshes.Keys) {
				usedFilePathes.Add(Path.Combine(meshFolderPath, meshId + ".lcez"));
			}
			LCFileManager.RemoveUnusedFiles(usedFilePathes, meshFolderPath);
		}
		/// <summary>
		/// For each cached material, the diffuse, opacity and specular texture names are kept. Null
		/// textures and empty file names are skipped.
		/// </summary>
		private void ClearTextures(string projectFolderPath) {
			var textureFolderPath = LCFileManager.GetTexturesFolderPath(projectFolderPath);
			HashSet<string> usedFilePathes = new HashSet<string>();
			foreach (var (id, material) in ResourceCache.Materials) {
				foreach (var texture in new[] {
							material.DiffuseTexture,
							material.OpacityTexture,
							material.SpecularTexture}) {
					if (texture == null) continue;
					if (string.IsNullOrEmpty(texture.GetFileName())) continue;
					usedFilePathes.Add(Path.Combine(textureFolderPath, texture.GetFileName()));
				}

			}
			LCFileManager.RemoveUnusedFiles(usedFilePathes, textureFolderPath);
		}
		/// <summary>
		/// Builds a map from folder to the IES files used in it. Only folders referenced by at
		/// least one lamp are cleaned, and other folders are left untouched.
		/// </summary>
		private void ClearLuminariesData(string projectFolderPath) {
			var luminaries = GetPrimitives<LCLamp>();
			Dictionary<string, HashSet<string>> usedLampFolders = new();
			foreach (var lamp in luminaries) {
				if (!string.IsNullOrEmpty(lamp.IesRelativeFilePath)) {
					var lampIesFilePath = Path.Combine(projectFolderPath, lamp.IesRelativeFilePath);
					var lampIesFolderPath = Path.GetDirectoryName(lampIesFilePath);
					if (usedLampFolders.ContainsKey(lampIesFolderPath)) {
						usedLampFolders[lampIesFolderPath].Add(lampIesFilePath);
					}
					else {
						usedLampFolders[lampIesFolderPath] = new HashSet<string> { lampIesFilePath };
					}
				}
			}

			foreach (var kv in usedLampFolders) {
				LCFileManager.RemoveUnusedFiles(kv.Value, kv.Key);
			}
		}
		/// <summary>
		/// A cluster's member objects are replaced in the output by the save items the cluster
		/// returns. Its excluded objects are dropped by Id, and its items are appended after the
		/// ordinary objects. Dictionary.Add throws if two clusters exclude the same id.
		/// ApplicationInfo is always placed first.
		/// </summary>
		private List<ISaveLoad> GetSceneObjectsForSave() {
			var sw = Stopwatch.StartNew();
			var allObjects = GetOrderedPrimitives<LCObject>().ToList();
			var allClusters = allObjects.OfType<LCBaseCluster>().ToList();
			var excludeList = new Dictionary<int, LCSceneObject>();
			var allInstances = new List<LCSaveLoadInstanceItem>();
			foreach (var cluster in allClusters) {
				var tupleResult = cluster.GetInstancesForSave();
				foreach (var kv in tupleResult.Item1) {
					excludeList.Add(kv.Key, kv.Value);
				}
				allInstances.AddRange(tupleResult.Item2);
			}
			var objects = allObjects.OfType<ISaveLoad>()
											.Where(x => !(x is LCSceneObject obj && excludeList.ContainsKey(obj.Id)))
											.ToList();
			objects.AddRange(allInstances);
			objects.Insert(0, LCApplication.Instance.ApplicationInfo);
			var logger = LogManager.GetCurrentClassLogger();
			logger.Info($"GetSceneObjectsForSave tooks {sw.Elapsed.TotalSeconds}");
			return objects;
		}

		/// <summary>
		/// Collects root lamps (those with no Parent) and cluster instances that are not visible.
		/// If none are found, the engine is left alone but ObjectsHid is still raised.
		/// </summary>
		private void HideObjects() {
			var lamps = GetPrimitives<LCLamp>().Where(x => x.Parent == null);
			var clusters = GetPrimitives<LCBaseCluster>();

			var objects = new List<LCSceneObject>(lamps.Where(x => !x.IsVisible));
			foreach (var lcBaseCluster in clusters) {
				objects.AddRange(lcBaseCluster.GetInstances().Where(x => !x.IsVisible));
			}

			HideObjects(objects);
		}

		

		/// <summary>
		/// Always assigns a new id, even over an existing one. A name built from the runtime type
		/// name is set only when the name is empty.
		/// </summary>
		private void SetIdAndName(LCObject obj, int parentId) {
			obj.Id = GetNewCurrentId();
			if (string.IsNullOrEmpty(obj.Name)) {
				obj.Name = GetNewName(obj.GetType().Name, parentId, null, true);
			}
		}
		private void RegisterObjectAndChild(LCSceneEntity sceneNode, int parentId) {
			SetIdAndName(sceneNode, parentId);
			RegisterResourceData(sceneNode.ResourceDataList);
			RegisterChild(sceneNode);
		}
		/// <summary>
		/// Walks depth-first, skipping null children. It sets each child's Parent and gives it a
		/// fresh id and fresh resource ids.
		/// </summary>
		private void RegisterChild(LCSceneEntity sceneNode) {

			foreach (var child in sceneNode.Children) {
				if (child == null) continue;
				child.Parent = sceneNode;
				SetIdAndName(child, sceneNode.ParentId);
				RegisterResourceData(child.ResourceDataList);
				RegisterChild(child);
			}
		}
		/// <summary>
		/// Instance ids come from the same GetNewCurrentId sequence as object ids.
		/// </summary>
		private void RegisterResourceData(IEnumerable<ResourceData> resourceDatas) {
			foreach (var resourceData in resourceDatas) {
				resourceData.InstanceId = GetNewCurrentId();
			}
		}
		/// <summary>
		/// Получить SceneObject по instanceId
		/// </summary>
		public LCSceneEntity GetSceneObjectByInstanceId(int instanceId) {
			lock (_objectLock) {
				return _instanceIdBySceneEntity.GetValueOrDefault(instanceId);
			}
		}
		/// <summary>
		/// TryAdd keeps the first entity registered for an instance id, and later duplicates are
		/// ignored.
		/// </summary>
		private void AddInstancesToDictionary(IEnumerable<LCSceneEntity> objects) {
			foreach (var sceneObject in objects) {
				if (sceneObject.ResourceDataList.Count == 0) continue;
				foreach (var item in sceneObject.ResourceDataList) {
					_instanceIdBySceneEntity.TryAdd(item.InstanceId, sceneObject);
				}
			}
		}
		/// <summary>
		/// Remove ignores ids that are not in the map.
		/// </summary>
		private void RemoveInstancesFromDictionary(IEnumerable<LCSceneEntity> objects) {
			foreach (var sceneObject in objects) {
				if (sceneObject.ResourceDataList.Count == 0) continue;
				foreach (var item in sceneObject.ResourceDataList) {
					_instanceIdBySceneEntity.Remove(item.InstanceId);
				}
			}
		}

		/// <summary>
		/// Engine.Update runs only if some instances or lights were sent. The start flag is set to
		/// true either way, and the flattened originals are returned for the list and instance map.
		/// </summary>
		private IEnumerable<LCObject> AddObjectInstancesToEngine(LCObject[] objects, bool isAllObjects = false) {
			var engineData = GetEngineModels(objects, isAllObjects);
			var objectsToAdd = false;
			foreach (var instance in engineData.Instances) {
				Engine.AddMeshInstances(instance.Value);
				objectsToAdd = true;
			}
			if (engineData.LightSources.Count > 0) {
				Engine.AddLightSources(engineData.Nodes, engineData.LightSources);
				objectsToAdd = true;
			}
			if (objectsToAdd) {
				Engine.Update();
			}
			_isEngineCanBeStarted = true;
			return engineData.OriginalData;
		}

		/// <summary>
		/// With isAllObjects, objects are keyed by Id as given, and ToDictionary throws on
		/// duplicate ids. Otherwise each entity is expanded through GetAllLCObjects and duplicate
		/// ids keep the first object, so a descendant shared by two selected entities appears once.
		/// Null or empty input returns an empty EngineData.
		/// </summary>
		private static EngineData GetEngineModels(LCObject[] objects, bool isAllObjects = false) {
			EngineData engineData = new();
			Dictionary<int, LCObject> newObjects = new();
			if (objects == null || objects.Length == 0) return engineData;

			if (isAllObjects) {
				newObjects = objects.ToDictionary(x => x.Id, x => x);
			}
			else {
				foreach (LCObject lcObject in objects) {
					if (lcObject is LCSceneEntity sceneEntity) {
						foreach (var obj in sceneEntity.GetAllLCObjects<LCSceneObject>()) {
							newObjects.TryAdd(obj.Id, obj);
						}
					}
					else newObjects.TryAdd(lcObject.Id, lcObject);

				}
			}
			engineData.Instances = Helper.ToInstanceDatas(newObjects.Values.OfType<LCSceneEntity>());
			var newLamps = newObjects.Values.OfType<LCLamp>();
			engineData.Nodes = Helper.ToNodes(newObjects.Values.OfType<LCBaseCluster>());
			engineData.LightSources = Helper.ToLightSources(newLamps.ToList());
			engineData.OriginalData = newObjects.Values.ToList();
			return engineData;
		}

		/// <summary>
		/// Collects instance ids from every group before one removal call, then removes light
		/// sources and refreshes the engine.
		/// </summary>
		private void RemoveInstances(EngineData engineData) {
			var ids = new List<int>();
			foreach (var (_, value) in engineData.Instances) {
				foreach (var instance in value) {
					ids.Add(instance.Id);
				}
			}
			Engine.RemoveMeshInstances(ids);
			Engine.RemoveLightSources(engineData.Nodes, engineData.LightSources);
			Engine.Update();

		}

		/// <summary>
		/// The HashSet makes an object that is also a descendant of another selected object update
		/// only once. Lights and cluster nodes are sent, with a voxel rebuild, only when there are
		/// any.
		/// </summary>
		private void TransformEngineObjects(IEnumerable<LCSceneObject> sceneObjects) {
			var objects = new HashSet<LCSceneObject>();
			foreach (var sceneObject in sceneObjects) {
				objects.Add(sceneObject);
				var children = sceneObject.GetAllChildren<LCSceneObject>();
				foreach (var child in children) {
					objects.Add(child);
				}
			}
			UpdateInstanceTransforms(objects);
			var lamps = objects.OfType<LCLamp>();
			var nodes = Helper.ToNodes(objects.OfType<LCBaseCluster>());
			var lSources = Helper.ToLightSources(lamps.ToList());
			if (nodes.Any() || lSources.Any()) {
				Engine.UpdateLightSources(nodes, lSources, true);
			}
		}

		/// <summary>
		/// Flattens the grouped instance data into the single list the engine expects.
		/// </summary>
		private void UpdateInstanceTransforms(IEnumerable<LCSceneObject> objects) {
			var newInstances = new List<NewInstanceData>();
			foreach (var (_, value) in Helper.ToInstanceDatas(objects.OfType<LCSceneEntity>())) {
				newInstances.AddRange(value);
			}
			Engine.UpdateMeshInstances(newInstances);
		}



		/// <summary>
		/// Items are null for RemoveAll.
		/// </summary>
		private void OnObjectsUpdated(List<LCObject>? items, InformAction action) {
			ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(items, action));
		}
		private void OnObjectsTransformed() {
			ObjectsTransformed?.Invoke(this, EventArgs.Empty);
		}
		private void OnObjectsShowed() {
			ObjectsShowed?.Invoke(this, EventArgs.Empty);
		}
		private void OnObjectsHid() {
			ObjectsHid?.Invoke(this, EventArgs.Empty);
		}
		#region IDisposable

		private void ReleaseUnmanagedResources() {
		}

		/// <summary>
		/// The engine is disposed only from an explicit Dispose. The finalizer passes false and
		/// leaves it untouched.
		/// </summary>
		private void Dispose(bool disposing) {
			ReleaseUnmanagedResources();
			if (disposing) {
				Engine?.Dispose();
			}
		}

		public void Dispose() {
			Dispose(true);
			// Prevents the finalizer from running again after an explicit dispose.
			GC.SuppressFinalize(this);
		}

		~SceneManager() {
			Dispose(false);
		}
		#endregion
	}
}
