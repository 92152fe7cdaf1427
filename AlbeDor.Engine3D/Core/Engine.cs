/*
 * Builds and drives a DirectX-based 3D view: the constructor creates the visual-component manager,
 * viewports, input handling, lights, renderer, resource cache, scene graph and render loop
 * controller, and routes their change events into redisplay requests. Meshes and materials go into
 * the resource cache, instances are placed in the scene graph through cache locators, and most
 * mutating calls finish by asking the render control to redraw with a reason tag. Meshes and
 * materials may be added only while rendering is stopped. Input events pass through screen
 * sampling, the picker and the input manager, and the resulting cursor state is raised through
 * CursorChanged. Dispose and device removal share one teardown path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.CameraManagement.Layouts;
using AlbeDor.Engine3D.CameraManagement.Settings;
using AlbeDor.Engine3D.Core.Cache;
using AlbeDor.Engine3D.Core.InputManagement;
using AlbeDor.Engine3D.Core.LightManagement;
using AlbeDor.Engine3D.Core.Scene;
using AlbeDor.Engine3D.Core.Selection;
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.Engine3D.Core.ViewportsManagement;
using AlbeDor.Engine3D.Renderer.Interfaces;
using AlbeDor.Engine3D.Renderer.Renderers.DirectX;
using AlbeDor.Engine3D.Renderer.Resources;
using AlbeDor.Engine3D.SpatialIndex;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.VisualComponentsManagement;
using AlbeDor.Mathematics;
using NLog;

namespace AlbeDor.Engine3D.Core
{
	/// <summary>
	/// Subsystems that configuration can switch off (spatial index, picker, decorations) stay null
	/// for the engine's lifetime, which is why many calls on them are null-conditional.
	/// </summary>
	public class Engine : IDisposable
	{
		/// <summary>
		/// Raised at the end of CursorProceed after an input event, unless the light manager or
		/// renderer is missing or a transformation is in progress.
		/// </summary>
		public event EventHandler<CursorChangeEventArgs> CursorChanged;
		/// <summary>
		/// Raised from the viewports manager's CameraChanged handler, after the current-viewport
		/// redraw has been requested.
		/// </summary>
		public event Action CameraPositionChanged;

		/// <summary>
		/// _gameModeNumber cycles through 0 and 1 modulo this count; in CursorProceed mode 0 hides
		/// the cursor and mode 1 keeps picking.
		/// </summary>
		const int NumberOfGameModes = 2;

		private readonly EngineConfiguration _engineConfiguration;
		private readonly LightManager _lightManager;

		private readonly VclManager _vclManager;
		private readonly ViewportsManager _viewportsManager;
		private readonly InputManager _inputManager;
		private readonly EngineResourceCache _engineResourceCache;
		private readonly SceneGraph _sceneGraph;
		private readonly RenderControl _renderControl;
		private readonly DxRenderer _renderer;
		private readonly SceneSpatialIndex _sceneSpatialIndex;
		private readonly Picker _picker;


		/// <summary>
		/// Overwritten as the out-parameter of every PickObjects call made here.
		/// </summary>
		private PickInfo _closestPickInfo;
		private readonly EnvironmentLighting _environmentLighting;
		private readonly Decorations _decorations;


		/// <summary>
		/// Either the instance shared through the settings service or one owned by this engine; the
		/// constructor decides which.
		/// </summary>
		public readonly RenderingSettings_Project _renderingSettings_Project;
		private readonly GameModeSettings _gameModeSettings;

		/// <summary>
		/// Holds the behavior last applied; SetEngineBehaviors swaps it only after its helpers have
		/// written into the previous instance.
		/// </summary>
		private Behavior _engineBehavior;
		/// <summary>
		/// True between BeginTransformation and EndTransformation; CursorProceed returns early
		/// while it is set.
		/// </summary>
		private bool _isTransformationMode;
		private readonly bool _developingMode;


		private BaseLightSettings _lightSettings { get; }

		/// <summary>
		/// Last state computed by CursorProceed; GetPickedLightIntensity answers only while this is
		/// Pick.
		/// </summary>
		private CursorState _cursorState;

		private string _lastError;

		private int _gameModeNumber;

		private bool _shiftKeyDown;

		/// <summary>
		/// Units suffix appended to every string GetPickedLightIntensity returns except the empty
		/// ones.
		/// </summary>
		private string _fakeUnits = string.Empty;
		/// <summary>
		/// Private copy of the palette from SetFakeColors; each entry is read as colour in X, Y, Z
		/// and legend value in W.
		/// </summary>
		private Vector4[] _fakeColors = new Vector4[] { };
		private DateTime _lastShot = DateTime.Now;
		/// <summary>
		/// Screen pixel sampled under the mouse cursor by the last qualifying input event while
		/// fake colours were on.
		/// </summary>
		private Color _color = Color.Black;
		private string _projectPath;
		/// <summary>
		/// Key codes whose key-down event triggers the same colour sampling and picker shot as a
		/// mouse button event.
		/// </summary>
		private readonly HashSet<int> _gameModeZoomKeys = new HashSet<int>() { 87, 83 };

		/// <summary>
		/// Stored by SetWindow and reset to zero by Dispose.
		/// </summary>
		private nint _windowHandle;
		private readonly ISettingsService _settingsService;
		private readonly IBackgroundTaskManager _backgroundTaskManager;
		/// <summary>
		/// Order matters here: the viewports and VCL managers exist before the renderer is
		/// initialised with them, the renderer's device exists before the resource factory, and the
		/// scene graph and render control exist before InitViewports passes viewports on. A null
		/// settingsService throws ArgumentNullException, but only after the first four fields have
		/// been assigned.
		/// </summary>
		public Engine(EngineConfiguration engineConfiguration, ISettingsService settingsService, IBackgroundTaskManager backgroundTaskManager, BaseLightSettings lightSettings, bool developingMode)
		{
			_engineConfiguration = engineConfiguration;
			_lightSettings = lightSettings;
			_settingsService = settingsService;
			_backgroundTaskManager = backgroundTaskManager;
			if (settingsService == null)
			{
				throw new ArgumentNullException();
			}

			_developingMode = developingMode;

			_engineBehavior = new Behavior();

			_vclManager = new VclManager();
			// The null-conditional call matters because this event can fire while _renderControl
			// is still unassigned during construction.
			_vclManager.VisualStateChanged += (_, _) => _renderControl?.RequestRedisplay(RenderRequestArgs.VclChangedAll);

			// When picking is off this is null, and that null is what the light manager, scene
			// graph and picker setup receive.
			_sceneSpatialIndex = engineConfiguration.UsePicking ? new SceneSpatialIndex() : null;

			var cameraFeatures = engineConfiguration.UseFullCameraFeatures ? CameraFeatures.Full : CameraFeatures.Restricted;
			_viewportsManager = new ViewportsManager(cameraFeatures, _vclManager, settingsService);
			// Every known event type except None requests a full viewport redraw; afterwards the
			// picker is pointed at the current viewport whatever the event type, so picking
			// follows viewport switches.
			_viewportsManager.VisualStateChanged += (_, e) =>
			{
				switch (((ViewportEventArgs)e).EventType)
				{
					case ViewportEventType.Maximized:
						_renderControl?.RequestRedisplay(RenderRequestArgs.ViewportChangedAll);
						break;
					case ViewportEventType.Restored:
					case ViewportEventType.CurrentViewportChanged:
					case ViewportEventType.ActiveViewportChanged:
						_renderControl?.RequestRedisplay(RenderRequestArgs.ViewportChangedAll);
						break;
					case ViewportEventType.None:
						break;
					default:
						break;
				}

				// Null-conditional because the picker is created later in the constructor, and not
				// at all when picking is disabled.
				_picker?.SetPickingViewport(_viewportsManager.GetCurrentViewport());
			};
			_viewportsManager.CameraChanged += () =>
			{
				_renderControl?.RequestRedisplay(RenderRequestArgs.CameraChangedCurrent);
				CameraPositionChanged?.Invoke();
			};

			_inputManager = new InputManager(_viewportsManager, _vclManager);

			_lightManager = new LightManager(engineConfiguration.UseVoxels, backgroundTaskManager, _sceneSpatialIndex);

			// When not viewer-only and the project settings are already registered, the engine
			// shares that instance; otherwise it creates its own, seeds EmulateLinearLamps from
			// configuration, and registers it only when not viewer-only. For example, with
			// viewer-only set the instance stays private and is never subscribed to below.
			if (_engineConfiguration.UseViewerOnlyEnvironmentLightSettings == false &&
				settingsService.IsRegister(SettingsType.RenderingSettings_Project))
			{
				_renderingSettings_Project =
					(RenderingSettings_Project)settingsService.GetSettings(SettingsType.RenderingSettings_Project);
			}
			else
			{
				_renderingSettings_Project = new RenderingSettings_Project();
				_renderingSettings_Project.EmulateLinearLamps.Value = engineConfiguration.EmulateLinearLuminaries;
				if (_engineConfiguration.UseViewerOnlyEnvironmentLightSettings == false)
				{
					settingsService.Register(SettingsType.RenderingSettings_Project, _renderingSettings_Project, "RenderingSettings_Project");
				}
			}

			_renderer = new DxRenderer(_developingMode);
			// Initialisation failure does not stop construction; the message stays in _lastError
			// until SetWindow overwrites it.
			_renderer.Init(_viewportsManager, _vclManager, _renderingSettings_Project, _engineConfiguration.UseShadows, out _lastError);

			// The factory needs the device that Init created, so this cannot move above the Init
			// call.
			var resourceFactory = new Dx11ResourceFactory(_renderer.GetDevice());
			_engineResourceCache = new EngineResourceCache(resourceFactory);

			// The second argument is true exactly when voxels are not used.
			_sceneGraph = new SceneGraph(_sceneSpatialIndex, !_engineConfiguration.UseVoxels);
			_renderControl = new RenderControl(_engineConfiguration.Name, _sceneGraph, _renderer, _viewportsManager);
			// Device loss runs the full teardown through OnDeviceRemoved.
			_renderControl.DeviceRemoved += OnDeviceRemoved;


			// Needs _vclManager and _renderControl to exist, since it hands the layout's viewports
			// to the render control and initialises components on the active viewport.
			InitViewports();

			if (_engineConfiguration.UsePicking)
			{
				_picker = new Picker(_sceneSpatialIndex);
				_picker.SetPickingViewport(_viewportsManager.GetCurrentViewport());
			}

			_viewportsManager?.SetRenderer(_renderer, _renderControl);
			_lightManager?.SetRenderer(_renderer);

			_environmentLighting = new EnvironmentLighting(_renderer, _vclManager, settingsService, _engineConfiguration.UseViewerOnlyEnvironmentLightSettings, lightSettings,
														   () => _renderControl.RequestRedisplay(RenderRequestArgs.EnvironmentLightChangedAll));

			if (_engineConfiguration.UseDecorations)
			{
				_decorations = new Decorations(_vclManager);
			}

			if (_engineConfiguration.UseCrystalBallCameraTypeOnly)
			{
				ActiveViewPort.SetCameraType(CameraTypes.Camera3DCrystalBall);
			}

			_renderer.AddBlackRectangle();
			_renderer.AddGlowRectangle();
			_renderer.AddOutliningRectangle();
			_renderer.AddShadowRectangle();

			// Applies the default behavior created above to renderer, lights, grid and layout; the
			// layout is applied a second time here after InitViewports.
			SetEngineBehaviors(_engineBehavior);

			// Only a shared settings instance is watched for changes; the direct call below pushes
			// current values to the renderer in both cases.
			if (_engineConfiguration.UseViewerOnlyEnvironmentLightSettings == false)
			{
				_renderingSettings_Project.SettingChanged += RenderingSettings_Project_Changed;
			}
			RenderingSettings_Project_Changed(null, null);

			// Game mode
			_gameModeSettings = new GameModeSettings();
			// The handler attached below has an empty body, so these settings take effect only
			// when GetGameModeParameters reads them on each input event.
			settingsService.Register(SettingsType.GameModeSettings, _gameModeSettings, "GameModeSettings");
			_gameModeSettings.SettingChanged += GameModeSettings_Changed;
		}

		public (int instancesCount, int resourcesCount) GetStatistic()
		{
			// Delegates to the spatial index, which exists only when picking is enabled.
			return _sceneSpatialIndex.GetStatistic();
		}

		private bool _showRuler;
		/// <summary>
		/// The flag is cached here and forwarded to the renderer at once.
		/// </summary>
		public void SetShowRuler(bool showRuler)
		{
			_showRuler = showRuler;
			_renderer.SetShowRuler(showRuler);
		}

		/// <summary>
		/// Teardown runs before subscribers are told, so by the time DeviceRemoved fires the
		/// renderer has been disposed and the caches cleared.
		/// </summary>
		private void OnDeviceRemoved()
		{
			ReleaseResources();
			DeviceRemoved?.Invoke();
		}

		public event Action DeviceRemoved;

		public int GetPickedInstanceId()
		{
			// Returns -1 when picking is disabled; otherwise it also refreshes _closestPickInfo as
			// a side effect.
			return _picker?.PickObjects(out _closestPickInfo) ?? -1;
		}

		/// <summary>
		/// Turns the sampled screen colour back into a legend value. It returns empty unless the
		/// cursor is in Pick state, fake colours are on and a palette is set; black maps to "0.0".
		/// A positive green in entry 0 selects interpolating search, otherwise exact matching.
		/// Entry 0 only chooses the mode and is never matched; the loop compares entries 1 to
		/// Length-2, and anything unmatched yields "&gt;" plus the last entry's W.
		/// </summary>
		public string GetPickedLightIntensity()
		{
			if (_cursorState != CursorState.Pick)
			{
				return string.Empty;
			}

			if (_lightManager == null)
			{
				return string.Empty;
			}

			if (_renderer == null)
			{
				return string.Empty;
			}

			if (_renderer.UseFakeColors == false)
			{
				return string.Empty;
			}

			if (_fakeColors.Length == 0)
			{
				return string.Empty;
			}

			bool reverseOrder;

			Color col = _color;
			// Pure black is reported as zero before any palette search.
			if (col.R == 0 && col.B == 0 && col.G == 0)
			{
				return "0.0 " + _fakeUnits;
			}

			reverseOrder = _fakeColors[0].Y > 0;

			// Comparisons use Near on the 0 to 255 Color channel scale, so palette channels must
			// be on that scale to ever match.
			for (int i = 1; i < _fakeColors.Length - 1; i++)
			{
				float v1 = _fakeColors[i].W;
				float v2 = _fakeColors[i + 1].W;
				float r1 = _fakeColors[i].X;
				float r2 = _fakeColors[i + 1].X;
				float g1 = _fakeColors[i].Y;
				float g2 = _fakeColors[i + 1].Y;
				float b1 = _fakeColors[i].Z;
				float b2 = _fakeColors[i + 1].Z;

				if (!reverseOrder)
				{
					// Exact mode reports the W of the first entry whose three channels each lie
					// within 1 of the sample.
					if (Near(_color.R, r1) && Near(_color.G, g1) && Near(_color.B, b1))
					{
						return $"{v1} {_fakeUnits}";
					}
				}
				else
				{
					// Interpolating mode steps q through 1000 fractions between entries i and i+1.
					// Example: entries (255,0,0,W 100) and (255,255,0,W 200) with sample
					// (255,128,0): green first comes within 1 at q = 0.499 (127.2), blue stays 0,
					// and the result is 100 + 0.499 × 100 = "149.9".
					for (int ii = 0; ii < 1000; ii++)
					{
						float q = ii / 1000.0f;
						float r = r1 + (r2 - r1) * q;
						if (Near(_color.R, r))
						{
							float g = g1 + (g2 - g1) * q;
							if (Near(_color.G, g))
							{
								float b = b1 + (b2 - b1) * q;
								if (Near(_color.B, b))
								{
									return $"{v1 + q * (v2 - v1):F1} {_fakeUnits}";
								}
							}
						}
					}
				}
			}
			// With fewer than three entries the loop never runs, so any non-black sample lands
			// here.
			return $">{_fakeColors[^1].W} {_fakeUnits}";
		}

		/// <summary>
		/// Absolute tolerance of one channel step, inclusive on both sides.
		/// </summary>
		private static bool Near(float f1, float f2)
		{
			return Math.Abs(f1 - f2) <= 1.0f;
		}

		/// <summary>
		/// The renderer's message is returned through resultString and also kept in _lastError.
		/// </summary>
		public bool SetWindow(IntPtr windowHandle, out string resultString)
		{
			_windowHandle = windowHandle;
			bool succeeded = _renderer.SetWindow(windowHandle, out _lastError);
			resultString =_lastError;
			return succeeded;
		}

		public void WindowPainted()
		{
			_renderControl?.RequestRedisplay(RenderRequestArgs.PaintAll);
		}

		#region ViewPort
		/// <summary>
		/// Both viewport properties are null if the viewports manager is missing.
		/// </summary>
		public ViewPort CurrentViewPort => _viewportsManager?.GetCurrentViewport();
		public ViewPort ActiveViewPort => _viewportsManager?.GetActiveViewport();


		public void MaximizeRestoreActiveViewport()
		{
			_viewportsManager?.MaximizeRestoreActiveViewport();
		}

		public void SetActiveViewportViewType(CameraViewType viewType)
		{
			if (ActiveViewPort != null)
			{
				// The change is written into the viewport's settings object; nothing here requests
				// a redraw.
				ActiveViewPort.GetSettings().ViewType.Value = viewType;
			}
		}

		public ViewportSettings GetCurrentViewportSettings()
		{
			return CurrentViewPort?.GetSettings();
		}

		public void RestoreDefaultViewportSettings()
		{
			_viewportsManager?.RestoreDefaultViewportSettings();
			//base on viewport settings
			_renderer.Reset();
		}
		#endregion

		/// <summary>
		/// Rendering starts only on request; construction alone leaves it stopped.
		/// </summary>
		public void StartRendering()
		{
			_renderControl.Start();
		}

		public void Redraw()
		{
			_renderControl.RequestRedisplay(RenderRequestArgs.GeometryChangedAll);
		}

		/// <summary>
		/// Callers treat the result as "rendering was running" and restart only when it is true.
		/// </summary>
		public bool StopRendering()
		{
			return _renderControl.Stop();
		}

		/// <summary>
		/// Leaves rendering stopped; the caller must call StartRendering again. Cache entries are
		/// cleared without being disposed, so the engine stays usable.
		/// </summary>
		public void Clear()
		{
			StopRendering();
			ClearResources(false);
			GeometryChanged();
		}

		/// <summary>
		/// The dispose flag is passed only to the resource cache; the other subsystems are cleared
		/// the same way in both cases.
		/// </summary>
		private void ClearResources(bool dispose)
		{
			_renderer?.Clear();
			_lightManager?.Clear();
			_sceneGraph?.Clear();
			_sceneSpatialIndex?.Clear();
			_engineResourceCache?.Clear(dispose);
			_renderControl.Clear();
		}

		/// <summary>
		/// Shared by Dispose and device removal. It disposes cache entries and the renderer, and
		/// detaches the engine's handlers from the render control and both settings objects so they
		/// no longer call into this instance.
		/// </summary>
		private void ReleaseResources()
		{
			ClearResources(true);
			if (_renderControl != null)
			{
				_renderControl.DeviceRemoved -= OnDeviceRemoved;
			}
			_renderer?.Dispose();
			if (_renderingSettings_Project != null && !_engineConfiguration.UseViewerOnlyEnvironmentLightSettings)
			{
				_renderingSettings_Project.SettingChanged -= RenderingSettings_Project_Changed;
			}
			if (_gameModeSettings != null)
			{
				_gameModeSettings.SettingChanged -= GameModeSettings_Changed;
			}
			_environmentLighting?.Dispose();
		}

		public void Dispose()
		{
			_windowHandle = IntPtr.Zero;
			ReleaseResources();
		}

		/// <summary>
		/// Registers every component of the VCL component with the manager; unlike unregistering,
		/// the renderer is not involved.
		/// </summary>
		public void RegisterVcl(VclComponent vclComponent)
		{
			var components = vclComponent.GetComponents();
			RegisterVisualComponents(components);
		}

		public void RegisterVisualComponents(List<VisualComponent> components)
		{
			_vclManager.RegisterComponents(components);
		}

		public void UnregisterVcl(VclComponent vclComponent)
		{
			foreach (var visualComponent in vclComponent.GetComponents())
			{
				UnregisterVisualComponent(visualComponent);
			}
		}

		/// <summary>
		/// Removes the component from the manager and from the renderer's own set.
		/// </summary>
		public void UnregisterVisualComponent(VisualComponent visualComponent)
		{
			_vclManager.UnregisterComponent(visualComponent);
			_renderer.RemoveComponent(visualComponent);
		}

		public IEnumerable<VisualComponent> GetVisualComponents()
		{
			return _vclManager.GetVisualComponents();
		}

		/// <summary>
		/// The renderer is resized first so the requested redraw uses the new size.
		/// </summary>
		public void Resize(int newWidth, int newHeight)
		{
			_renderer.SetSize(newWidth, newHeight);
			_renderControl.RequestRedisplay(RenderRequestArgs.ResizeAll);
		}

		/// <summary>
		/// The cache stores the mesh and returns a locator, which the scene graph then registers as
		/// a resource; throws if rendering is running.
		/// </summary>
		public void AddMeshResource(LCMesh mesh)
		{
			if (_renderControl.RenderingOn)
			{
				throw new AccessViolationException("Engine must be stopped");
			}
			var resourceLocator = _engineResourceCache.AddMeshResource(mesh);
			_sceneGraph.AddResource(resourceLocator);
		}

		public void AddMaterial(LCMaterial material)
		{
			if (_renderControl.RenderingOn)
			{
				throw new AccessViolationException("Engine must be stopped");
			}
			_engineResourceCache.Add(material);
		}

		/// <summary>
		/// Each instance is looked up under its mesh with the default material, then a locator
		/// pairing that mesh with the instance's own material is built. Instances whose mesh or
		/// material is not cached are skipped without notice, and no redraw is requested; Update
		/// does that.
		/// </summary>
		public void AddMeshInstances(List<NewInstanceData> instances)
		{
			foreach (NewInstanceData instance in instances)
			{
				ResourceLocator resourceLocator = ChangeInstanceMaterial(instance.MeshId, LCMaterial.Default.Id, instance);
				if (resourceLocator != null)
				{
					_sceneGraph.AddInstance(resourceLocator, instance);
				}
			}
		}

		/// <summary>
		/// Refreshes shadows first, then requests both geometry and material redraws, for use after
		/// batches of adds.
		/// </summary>
		public void Update()
		{
			_lightManager.UpdateShadows();
			GeometryChanged();
			MaterialChanged();
		}

		public void UpdateMeshInstance(NewInstanceData instance)
		{
			UpdateMeshInstances(new List<NewInstanceData> { instance });
		}

		/// <summary>
		/// Per instance: unknown ids and mesh changes are skipped, a same-material update is
		/// applied in place, and a material change builds a new locator from the old mesh and
		/// material and replaces the instance. Geometry is always redrawn; material redraw happens
		/// when any material differed, even if its locator could not be built.
		/// </summary>
		public void UpdateMeshInstances(List<NewInstanceData> instances)
		{
			bool materialChanged = false;
			foreach (NewInstanceData newInstance in instances)
			{
				NewInstanceData oldInstance = _sceneGraph.GetInstance(newInstance.Id);
				if (oldInstance == null)
				{
					continue;
				}

				int oldMeshId = oldInstance.MeshId;
				int oldMaterialId = oldInstance.MaterialId;
				int shouldBeMeshId = newInstance.MeshId;
				int shouldBeMaterialId = newInstance.MaterialId;

				if (oldMeshId != shouldBeMeshId)
				{
					continue;
				}

				if (oldMaterialId == shouldBeMaterialId)
				{
					_sceneGraph.UpdateInstance(newInstance);
					continue;
				}

				materialChanged = true;

				ResourceLocator resourceLocator = ChangeInstanceMaterial(oldMeshId, oldMaterialId, newInstance);
				if (resourceLocator != null)
				{
					// The old entry must be removed before re-adding under the same id with the
					// new locator.
					RemoveMeshInstance(newInstance.Id);
					_sceneGraph.AddInstance(resourceLocator, newInstance);
				}
			}

			_lightManager.UpdateShadows();
			GeometryChanged();
			if (materialChanged)
			{
				MaterialChanged();
			}
		}

		/// <summary>
		/// Looks up the locator for (meshId, materialId) but takes the target material from
		/// instance.MaterialId. Example: mesh 7 with material 0 and instance material 12 copies
		/// locator (7, 0) with material 12, then registers the copy in both cache and scene graph.
		/// Returns null when either lookup fails.
		/// </summary>
		private ResourceLocator ChangeInstanceMaterial(int meshId, int materialId, NewInstanceData instance)
		{
			ResourceLocator resourceLocator = _engineResourceCache.GetResourceLocator(meshId, materialId);
			if (resourceLocator == null)
			{
				return null;
			}
			DxMaterial material = _engineResourceCache.GetMaterial(instance.MaterialId);
			if (material == null)
			{
				return null;
			}
			ResourceLocator newResourceLocator = new ResourceLocator(resourceLocator, material);

			_engineResourceCache.AddResourceLocator(newResourceLocator);
			_sceneGraph.AddResource(newResourceLocator);
			return newResourceLocator;
		}

		public void RemoveMeshInstances(List<int> instanceIds)
		{
			_sceneGraph.RemoveInstances(instanceIds);
		}

		private void RemoveMeshInstance(int instanceId)
		{
			_sceneGraph.RemoveInstance(instanceId);
		}

		public void SelectMeshInstances(List<List<int>> selection)
		{
			// The centre of the selected instances' bounding box becomes the camera target of the
			// picking viewport; without a picker only the scene graph selection changes.
			Vector3? boundingBoxCenter = _sceneGraph.SelectInstances(selection);
			_picker?.GetPickingViewport()?.SetCameraSelectionTarget(boundingBoxCenter);
			SelectionChanged();
		}

		public void ClearSelection()
		{
			_sceneGraph.ClearSelection();
			// A null target is set when the selection is cleared.
			_picker?.GetPickingViewport()?.SetCameraSelectionTarget(null);
			SelectionChanged();
		}

		/// <summary>
		/// Adding and removing light sources request no redraw here, unlike UpdateLightSources.
		/// </summary>
		public void AddLightSources(List<Node> nodes, List<LightSource> lightSources)
		{
			_lightManager.AddLightSources(nodes, lightSources);
		}

		public void UpdateLightSources(List<Node> nodes, List<LightSource> lightSources, bool rebuildVoxels)
		{
			_lightManager.UpdateLightSources(nodes, lightSources, rebuildVoxels);
			_renderControl.RequestRedisplay(RenderRequestArgs.LightChangedAll);
		}

		public void RemoveLightSources(List<Node> nodes, List<LightSource> lightSources)
		{
			_lightManager.RemoveLightSources(nodes, lightSources);
		}

		public void SetLampColors(Vector4[] colors)
		{
			_renderer.UpdateLightSourceColors(colors);
			_renderControl.RequestRedisplay(RenderRequestArgs.LampColorsChangedAll);
		}

		/// <summary>
		/// The palette is copied so later changes to the caller's array cannot alter
		/// GetPickedLightIntensity lookups; the renderer receives the caller's array.
		/// </summary>
		public void SetFakeColors(Vector4[] colors, string units)
		{
			_fakeUnits = units;
			_fakeColors = new Vector4[colors.Length];
			Array.Copy(colors, _fakeColors, colors.Length);

			_renderer.UpdateFakeColors(colors);
			_renderControl.RequestRedisplay(RenderRequestArgs.PaintAll);
		}

		/// <summary>
		/// Colours are pushed first, then lamp instances get new colour ids in the scene graph and
		/// light manager, light data is rebound and shadows refreshed before the final redraw.
		/// </summary>
		public void UpdateLampColorIds(List<LightSource> lamps, Vector4[] colors)
		{
			SetLampColors(colors);

			_sceneGraph.UpdateLampInstancesColorIds(lamps);
			_lightManager.UpdateLightSourceInstancesColorIds(lamps);
			_lightManager.BindLightSourceData(false);
			_lightManager.UpdateShadows();

			_renderControl.RequestRedisplay(RenderRequestArgs.LampColorIdsChangedAll);
		}

		public void ShowObjects(List<int> instanceIds)
		{
			SetInstancesVisible(true, instanceIds);
		}

		public void HideObjects(List<int> instanceIds)
		{
			SetInstancesVisible(false, instanceIds);
		}

		public void ShowLightSources(IEnumerable<LightSource> lightSources)
		{
		}

		public void HideLightSources(IEnumerable<LightSource> lightSources)
		{
		}

		/// <summary>
		/// Sets the flag first so cursor handling stops, then puts renderer, scene graph and lights
		/// into transformation mode.
		/// </summary>
		public void BeginTransformation()
		{
			_isTransformationMode = true;

			_renderer.BeginTransformation();
			_sceneGraph.BeginTransformation();
			_lightManager.BeginTransformation();
		}

		/// <summary>
		/// Rendering is stopped while the transformation is committed, scene bounds are recomputed,
		/// and lights are rebound with fresh shadows; the loop restarts only if it was running
		/// before.
		/// </summary>
		public void EndTransformation()
		{
			bool stopped = _renderControl.Stop();
			_isTransformationMode = false;

			_renderer.EndTransformation();
			_sceneGraph.EndTransformation();
			_sceneSpatialIndex?.RecalculateSceneBounds();
			TransformationChanged();

			_lightManager.EndTransformation();
			_lightManager.BindLightSourceData(false);
			_lightManager.UpdateShadows();

			if (stopped)
			{
				_renderControl.Start();
			}
		}
		/// <summary>
		/// Returns null when rendering is stopped or the capture is not ready within waitTimeout
		/// milliseconds; it polls the ready flag without sleeping.
		/// </summary>
		public Bitmap GetFinalBufferScreenCapture(int waitTimeout = 5000)
		{
			if (_renderControl.RenderingOn == false)
			{
				return null;
			}

			_renderer.RequestFinalBufferScreenCapture();
			_renderControl.RequestRedisplay(RenderRequestArgs.ScreenCaptureAll);
			var sw = new System.Diagnostics.Stopwatch();
			sw.Restart();
			while (_renderer.FinalBufferScreenCaptureReady == false)
			{
				if (sw.ElapsedMilliseconds > waitTimeout)
				{
					sw.Stop();
					return null;
				}
			}
			sw.Stop();
			return _renderer.FinalBufferScreenCaptureBitmap;
		}

		/// <summary>
		/// Unlike the final-buffer capture, this starts rendering when it is stopped and leaves it
		/// running. It sets the shot size, requests the capture and polls every millisecond until
		/// ready or waitTimeout elapses, returning null on timeout.
		/// </summary>
		public Bitmap GetActiveViewportSceneScreenCapture(int width = 1024, int height = 768, int waitTimeout = 1000)
		{
			// if rendering is stopped
			if (_renderControl.RenderingOn == false)
			{
				_renderer.AddOutliningRectangle();
				_renderControl.Start();
			}

			_renderer.SetScreenShotSize(width, height);
			// shoot in a buffer
			_renderer.RequestActiveViewportSceneScreenCapture();
			_renderControl.RequestRedisplay(RenderRequestArgs.ScreenCaptureAll);
			// wait for it
			var sw = System.Diagnostics.Stopwatch.StartNew();
			while (_renderer.ActiveViewportSceneScreenCaptureReady == false)
			{
				if (sw.ElapsedMilliseconds > waitTimeout)
				{
					return null;
				}
				Thread.Sleep(1);
			}

			return _renderer.ActiveViewportSceneScreenCaptureBitmap;
		}

		public Bitmap GetActiveViewportSceneFrame(Vector4[] colors, int width = 1024, int height = 768, int waitTimeout = 1000)
		{
			// Lamp colours are applied before the capture so the shot reflects them.
			SetLampColors(colors);
			return GetActiveViewportSceneScreenCapture(width, height, waitTimeout);
		}

		public bool OnInputEvent(InputEventsArgs args)
		{
			// Since && binds tighter than ||, the key-down condition applies only to the zoom
			// keys; both mouse buttons and hover start qualify regardless of Down.
			if (args.Type == InputEventType.LeftButton ||
				args.Type == InputEventType.RightButton ||
				args.Type == InputEventType.MouseHoverStart ||
				args.Down && _gameModeZoomKeys.Contains(args.KeyCode))
			{
				if (_renderer.UseFakeColors)
				{
					// Sampled only while fake colours are on, so GetPickedLightIntensity reads a
					// colour matching the palette in use.
					_color = GetColorUnderCursor();
				}

				_picker?.Shot(args.Location);
			}

			GameModeParameters gameModeParameters = GetGameModeParameters(args);

			var signal = new InputSignal(args, gameModeParameters, _engineConfiguration.UseCrystalBallCameraTypeOnly);
			// The input manager decides whether a redraw is needed; cursor state is recomputed
			// after it has handled the signal.
			bool needToRedraw = _inputManager.OnInputEvent(signal);
			CursorProceed();
			return needToRedraw;
		}

		/// <summary>
		/// Reads one pixel from the screen at the system cursor position, not at the event
		/// location.
		/// </summary>
		private static Color GetColorUnderCursor()
		{
			using (Bitmap bmp = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.CopyFromScreen(Cursor.Position, Point.Empty, new Size(1, 1));

					return bmp.GetPixel(0, 0);
				}
			}
		}

		public IEnumerable<int> GetSceneObjectsUnderRay(Ray ray, float rayLength, float stepDegrees = 1.0f)
		{
			return _picker?.GetSceneObjectsUnderRay(ray, rayLength, stepDegrees) ?? new HashSet<int>();
		}

		/// <summary>
		/// mousePosition is not passed on; the picker works from its own last shot, and the
		/// identity transform is returned without a picker.
		/// </summary>
		public Transforms GetAttachTransform(Vector2 mousePosition, float sceneWidth, float sceneLength, List<int> blackList = null)
		{
			return _picker?.GetAttachTransform(sceneWidth, sceneLength, blackList) ?? Transforms.Identity();
		}

		public List<int> GetObjectsByFrame(Vector2 topLeftPoint, Vector2 bottomRightPoint, bool entirely)
		{
			return _picker?.GetObjectsByFrame(topLeftPoint, bottomRightPoint, entirely) ?? new List<int>();
		}

		public float[] GetIlluminable(IEnumerable<LightSource> lamps, Vector3 position)
		{
			return new float[lamps.Count()];

		}

		/// <summary>
		/// Each helper writes into the current _engineBehavior and compares against its previous
		/// values, so the assignment must come after them. Voxel use always comes from
		/// configuration, not from the behavior.
		/// </summary>
		public void SetEngineBehaviors(Behavior behavior)
		{
			UpdateLightsOnSetting(behavior.ShowArtificialLights);
			UpdateUseVoxelsSetting(_engineConfiguration.UseVoxels);
			UpdateAmbientAndDirectionalLightOnSetting(behavior.ShowAmbientLights);
			UpdatePrimaryGridSetting(behavior.Primary3DGridVisible);
			UpdateViewportsLayout(behavior.ViewportsLayoutType);

			_engineBehavior = behavior;
			_renderControl.RequestRedisplay(RenderRequestArgs.ModeChangedAll);

		}

		/// <summary>
		/// Does nothing until both renderer and render control exist.
		/// </summary>
		public void SetUseFakeColors(bool useFakeColors)
		{
			if (_renderer == null)
			{
				return;
			}

			if (_renderControl == null)
			{
				return;
			}

			_renderer.SetUseFakeColors(useFakeColors);
			_renderControl.RequestRedisplay(RenderRequestArgs.ModeChangedAll);
		}

		/// <summary>
		/// Falls back to the index's default bounds when picking, and therefore the spatial index,
		/// is disabled.
		/// </summary>
		public BoundingBox GetSceneBounds()
		{
			return _sceneSpatialIndex?.GetSceneBounds() ?? SceneSpatialIndex.DefaultSceneBounds;
		}

		private void GameModeSettings_Changed(object sender, EventArgs eventArgs)
		{
		}

		private void GeometryChanged()
		{
			_renderControl?.RequestRedisplay(RenderRequestArgs.GeometryChangedAll);
		}

		private void MaterialChanged()
		{
			_renderControl?.RequestRedisplay(RenderRequestArgs.MaterialChangedAll);
		}

		private void SelectionChanged()
		{
			_renderControl?.RequestRedisplay(RenderRequestArgs.SelectionChangedAll);
		}

		private void TransformationChanged()
		{
			_renderControl?.RequestRedisplay(RenderRequestArgs.GeometryChangedAll);
		}

		/// <summary>
		/// Sets the layout, initialises VCL components on the active viewport, and deactivates the
		/// current viewport when viewport highlighting is off.
		/// </summary>
		private void InitViewports()
		{
			UpdateViewportsLayout(_engineBehavior.ViewportsLayoutType);
			_vclManager.InitComponents(ActiveViewPort);
			if (!_engineConfiguration.UseViewportsHighlight)
			{
				CurrentViewPort.Deactivate();
			}
		}

		/// <summary>
		/// Pushes every project rendering setting to renderer, lights and scene graph, then
		/// requests a full refresh; it is also called once with nulls at construction.
		/// </summary>
		private void RenderingSettings_Project_Changed(object sender, EventArgs eventArgs)
		{
			UpdateBackFaceCullingSettings();
			UpdateShadows();
			UpdateMonitorGammaSettings();
			UpdateGlowSettings();
			UpdateLinearLampsSettings();
			UpdateVoxelsSettings();
			ShowLuminariesHousing showLuminariesHousing = (ShowLuminariesHousing)_renderingSettings_Project.ShowLuminariesHousing.Value;
			_sceneGraph.SetLumHousingSettings((byte)showLuminariesHousing);
			_renderControl.RequestRedisplay(RenderRequestArgs.RefreshRedrawAll);
		}

		private void UpdateBackFaceCullingSettings()
		{
			if (_renderer == null)
			{
				return;
			}
			bool useBackFaceCulling = _renderingSettings_Project.UseBackFaceCulling.Value;
			_renderer.SetUseBackFaceCulling(useBackFaceCulling);
		}

		private void UpdateShadows()
		{
			_renderer.UseShadows = _renderingSettings_Project.UseShadows.Value;
			_lightManager.UseShadows = _renderingSettings_Project.UseShadows.Value;
		}

		private void UpdateMonitorGammaSettings()
		{
			if (_renderer == null)
			{
				return;
			}
			// The renderer receives the reciprocal: a Gamma setting of 2.2 becomes about 0.4545.
			float gamma = 1.0f / _renderingSettings_Project.Gamma.Value;
			_renderer.SetMonitorGamma(gamma);
		}

		private void UpdateGlowSettings()
		{
			if (_renderer == null)
			{
				return;
			}
			const int minimumLimit = 10;
			// Factors of 10 or below turn glow off. Above that, spread falls linearly: factor 40
			// gives 9 × 0.6 = 5.4, and factor 100 gives 0.
			if (_renderingSettings_Project.GlowFactor.Value <= minimumLimit)
			{
				_renderer.SetUseGlow(false);
			}
			else
			{
				// reflect future physicalSize to 'spread' and 'intensity' to 'lightness'
				float spread = 9.0f * ((100 - _renderingSettings_Project.GlowFactor.Value) / 100.0f);
				_renderer.SetUseGlow(true);
				_renderer.SetGlowFactor(spread);
			}
		}

		private void UpdateVoxelsSettings()
		{
			_lightManager?.UpdateVoxelSettings(_renderingSettings_Project.VoxelSize.Value);
		}

		private void UpdateLinearLampsSettings()
		{
			if (_renderer == null)
			{
				return;
			}

			// Only the on/off flag comes from settings; the angular factor is always the class
			// default.
			const float zoneAngularFactorDefault = RenderingSettings_Project.LinearLampsZoneAngularFactor;

			bool nextSettings = _renderingSettings_Project.EmulateLinearLamps.Value;
			float nextFactor = zoneAngularFactorDefault;
			_renderer.SetUseZonesForLinearLamps(nextSettings);
			_renderer.SetLinearLampsZoneAngularFactor(nextFactor);
		}

		/// <summary>
		/// Visibility changes refresh shadows before the redraw, since hidden instances change
		/// shadowing.
		/// </summary>
		private void SetInstancesVisible(bool visible, List<int> instanceIds)
		{
			_sceneGraph.UpdateInstancesVisibility(visible, instanceIds);
			_lightManager.UpdateShadows();
			_renderControl.RequestRedisplay(RenderRequestArgs.VisibilityChanged);
		}

		private void UpdateViewportsLayout(ViewportsLayoutType viewportsLayoutType)
		{
			// Undefined layout values fall back to OnePane, and the corrected value is stored in
			// the behavior before it is applied.
			if (!Enum.IsDefined(typeof(ViewportsLayoutType), viewportsLayoutType))
			{
				viewportsLayoutType = ViewportsLayoutType.OnePane;
			}
			_engineBehavior.ViewportsLayoutType = viewportsLayoutType;

			_viewportsManager.SetCurrentLayout(viewportsLayoutType);
			// The render control receives the new layout's viewports; it is null-conditional
			// because the constructor calls this before _renderControl exists only if the order
			// changes.
			_renderControl?.SetViewports(_viewportsManager.GetViewPorts());
		}

		private void UpdatePrimaryGridSetting(bool primary3DGridVisible)
		{
			_engineBehavior.Primary3DGridVisible = primary3DGridVisible;
			if (_decorations != null)
			{
				_decorations.GridVisible = primary3DGridVisible;
			}
		}

		private void UpdateAmbientAndDirectionalLightOnSetting(AmbientAndDirectionalLight value)
		{
			_engineBehavior.ShowAmbientLights = value;
			_renderer?.SetEnvironmentLightOn(_engineBehavior.ShowAmbientLights == AmbientAndDirectionalLight.On);
		}

		/// <summary>
		/// Shadows are rebuilt only on an Off to On switch, which is why the old value is read
		/// before being overwritten.
		/// </summary>
		private void UpdateLightsOnSetting(Light newLightsOnSetting)
		{
			_renderer?.SetLampsOn(newLightsOnSetting == Light.On);
			if (_engineBehavior.ShowArtificialLights == Light.Off && newLightsOnSetting == Light.On)
			{
				_lightManager?.UpdateShadows();
			}

			_engineBehavior.ShowArtificialLights = newLightsOnSetting;
		}

		private void UpdateUseVoxelsSetting(bool useVoxels)
		{
			_renderer?.SetUseVoxels(useVoxels);
		}

		public Vector3 GetCameraPosition()
		{
			// In 2D mode the position is reported as the origin.
			return CurrentViewPort.Is2DMode() ? Vector3.Zero : CurrentViewPort.GetCurrentCameraLookFrom();
		}

		private GameModeParameters GetGameModeParameters(InputEventsArgs args)
		{
			// The engine's current mode number is combined with the speed and stop settings read
			// fresh on every input event.
			int gameModeNumber = _gameModeNumber;
			var gameModeParameters = new GameModeParameters(
				gameModeNumber,
				_gameModeSettings.Speed.Value,
				_gameModeSettings.StopImmediately.Value);

			return gameModeParameters;
		}

		private static bool IsGameMode(InputEventsArgs args)
		{
			// True when the right mouse button is held according to the event's held-keys flags.
			return (args.KeyHold & KeyHold.RightButton) != 0;
		}

		/// <summary>
		/// Returns true only on the Shift release that follows a Shift press seen here; the press
		/// itself returns false, and repeated presses while held are ignored.
		/// </summary>
		private bool IsShiftKeyPressed(InputEventsArgs args)
		{
			if (args.KeyCode == 16) // Shift
			{
				if (args.Down)
				{
					if (!_shiftKeyDown)
					{
						_shiftKeyDown = true;
						return false;
					}
				}
				else
				{
					if (_shiftKeyDown)
					{
						_shiftKeyDown = false;
						return true;
					}
				}
			}

			return false;
		}

		private void SwitchGameMode()
		{
			// Toggles between modes 0 and 1.
			_gameModeNumber = (_gameModeNumber + 1) % NumberOfGameModes;
		}

		private void CursorProceed()
		{
			if (_lightManager == null || _renderer == null || _isTransformationMode)
			{
				return;
			}

			// The input manager's state wins; only when it reports None does picking decide
			// between Pick and Idle.
			_cursorState = _inputManager.GetCursorState();

			if (_cursorState == CursorState.None)
			{
				int id = GetPickedInstanceId();
				// The -1 returned without a picker yields Idle, and so does id 0.
				_cursorState = (id > 0) ? CursorState.Pick : CursorState.Idle;
			}
			else if (_cursorState == CursorState.GameMode)
			{
				if (_gameModeNumber == 0)
				{
					_cursorState = CursorState.Hide;
				}
				else
				{
					// In the second game mode the picker still runs so _closestPickInfo stays
					// current while the cursor remains visible.
					_ = _picker?.PickObjects(out _closestPickInfo);
				}
			}

			CursorChanged?.Invoke(this, new CursorChangeEventArgs(_cursorState));
		}

		public static bool CheckHardware()
		{
			return DxRenderer.CheckHardware();
		}


		public void SetProjectPath(string path)
		{
			_projectPath = path;
		}

		/// <summary>
		/// Only active in developing mode. The feature number and flag form keys such as "7 On";
		/// combinations not in the table are ignored.
		/// </summary>
		public void DebugEntry(int featureNumber, bool featureOn)
		{
			if (_developingMode == false)
			{
				return;
			}
			Dictionary<string, Action> actions = new Dictionary<string, Action>()
			{
				{ "2 On", () => DbgFinalBufferScreenCapture() },
				{ "3 On", () => _viewportsManager.MaximizeRestoreActiveViewport() },
				{ "5 On", () => DbgActiveViewportSceneScreenCapture() },
				{ "6 On", () => DbgShowVoxels() },
				{ "7 On", () => FlyingCamControl(true) },
				{ "7 Off",() => FlyingCamControl(false) },
				{ "8 On", () => DbgRecompileShaders(true) },
				{ "8 Off", () => DbgRecompileShaders(false) },
				{ "9 On", () => _renderControl.ForceRenderNextFrame = !_renderControl.ForceRenderNextFrame },
			};
			string key = featureNumber.ToString() + (featureOn ? " On" : " Off");
			if (actions.ContainsKey(key))
			{
				actions[key]();
			}

		}

		private void DbgFinalBufferScreenCapture()
		{
			Bitmap bitmap = GetFinalBufferScreenCapture();
			if (bitmap != null)
			{
				bitmap.Save("FinalBufferScreenCapture.png");
				// The file is saved to the current directory and opened through the shell before
				// the bitmap is disposed.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Path.GetFullPath(Path.Combine(Environment.CurrentDirectory, "FinalBufferScreenCapture.png"))) { UseShellExecute = true });
				bitmap.Dispose();
			}
		}

		private void DbgActiveViewportSceneScreenCapture()
		{
			// A using block over a null result is allowed in C#, so the null check inside is
			// enough.
			using (Bitmap bitmap = GetActiveViewportSceneScreenCapture())
			{
				if (bitmap == null)
				{
					return;
				}
				bitmap.Save("ActiveViewportSceneScreenCapture.png");
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Path.GetFullPath(Path.Combine(Environment.CurrentDirectory, "ActiveViewportSceneScreenCapture.png"))) { UseShellExecute = true });
			}
		}

		private void DbgShowVoxels()
		{
			_renderer.SetDebugShowVoxels(!_renderer.GetDebugShowVoxels());
			_renderControl.RequestRedisplay(RenderRequestArgs.RefreshRedrawAll);
		}

		private void DbgRecompileShaders(bool fromFile)
		{
			// Shaders are recompiled with rendering stopped, and the loop restarts only if it was
			// running.
			bool restart = StopRendering();
			_renderer.RecompileShaders();
			if (restart)
			{
				StartRendering();
			}
			_renderControl.RequestRedisplay(RenderRequestArgs.ModeChangedAll);
		}

		/// <summary>
		/// Needs a project path and a FlyingCam.txt inside it; when the file is missing a warning
		/// is logged and nothing changes.
		/// </summary>
		private void FlyingCamControl(bool start)
		{
			if (string.IsNullOrEmpty(_projectPath))
			{
				return;
			}
			string fileName = Path.Combine(_projectPath, "FlyingCam.txt");
			if (!File.Exists(fileName))
			{
				NLog.LogManager.GetCurrentClassLogger().Warn("FlyingCam.txt not found");
				return;
			}
			ActiveViewPort.FlyingCamControl(start, fileName);
		}

		#region GetMethods
		public nint GetWindowHandle()
		{
			return _windowHandle;
		}

		public EngineConfiguration GetConfiguration()
		{
			return _engineConfiguration;
		}

		public BaseLightSettings GetLightSettings()
		{
			return _lightSettings;
		}


		public ISettingsService GetSettingService()
		{
			return _settingsService;
		}

		public IBackgroundTaskManager GetBackgroundTaskManager()
		{
			return _backgroundTaskManager;
		}

		public Behavior GetBehavior()
		{
			return _engineBehavior;
		}

		public BaseLayout GetCurrentViewPortLayout()
		{
			return _viewportsManager.GetCurrentLayout();
		}

		public void SetViewPortLayout(BaseLayout layout)
		{
			_viewportsManager.SetLayout(layout);
		}
		public Vector2 GetRenderSize()
		{
			// Reports the size last given to the renderer, for example by Resize.
			return new Vector2(_renderer.Width, _renderer.Height);
		}

		public void UpdateViewPortSettings()
		{
			_viewportsManager.UpdateSettings();
		}

		public void RecalculateBounds()
		{
			_sceneSpatialIndex.RecalculateSceneBounds();
		}

		/// <summary>
		/// The light manager rebuilds first, then a geometry redraw is requested.
		/// </summary>
		public void RecalculateLight()
		{
			_lightManager.Rebuild();
			Redraw();
		}
		#endregion
	}
}
