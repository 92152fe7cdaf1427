/*
 * Builds SceneManager instances for the different 3D windows, each wrapping its own Engine with a
 * configuration and lighting preset chosen by LogicalTreeType. The default, object-window and
 * luminary-window trees are created on first request and then reused. The custom-luminary and
 * import-object trees are built fresh on every call. Luminary engines come from a shared helper
 * that also fixes their camera.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.Core;
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.Global;
using AlbeDor.Model.Utils;
using System;

namespace AlbeDor.Model.LT
{
    using Helper = AlbeDor.Global.Helper;
    public class LogicalTreeService : ILogicalTreeService
    {
        /// <summary>
        /// Lazily filled caches, one per reusable tree type; each stays null until the first
        /// matching GetLogicalTree call and is then returned on every later call.
        /// </summary>
        private SceneManager _sceneManager;
        private SceneManager _luminarySceneManager;
        private SceneManager _objectSceneManager;
        private readonly ISettingsService _settingsService;
        private readonly ISaveLoadSceneObject _saveLoadSceneObject;
        private readonly IBackgroundTaskManager _backgroundTaskManager;

        public LogicalTreeService(ISettingsService settingsService, ISaveLoadSceneObject saveLoadSceneObject, IBackgroundTaskManager backgroundTaskManager)
        {
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _backgroundTaskManager = backgroundTaskManager ?? throw new ArgumentNullException(nameof(backgroundTaskManager));
            _saveLoadSceneObject = saveLoadSceneObject ?? throw new ArgumentNullException(nameof(saveLoadSceneObject));
        }

        /// <summary>
        /// Any enum value not matched below, including Default, falls to the default branch and
        /// shares _sceneManager, whose engine gets no environment light settings.
        /// </summary>
        public SceneManager GetLogicalTree(LogicalTreeType type = LogicalTreeType.Default)
        {
            var isDev = Helper.IsDevelopingMode;
            switch (type)
            {
                case LogicalTreeType.ObjectWindow:
                    return _objectSceneManager ?? (_objectSceneManager = new SceneManager(new Engine(EngineConfiguration.Restricted(), _settingsService, _backgroundTaskManager, EnvironmentLightSettings.ObjectsWindowLightSettings, isDev), _saveLoadSceneObject, _settingsService));
                case LogicalTreeType.LuminaryWindow:
                    return _luminarySceneManager ?? (_luminarySceneManager = new SceneManager(CreateLuminaryWindowEngineNew(), _saveLoadSceneObject, _settingsService));
                case LogicalTreeType.CustomLuminaryWindow:
                    // Unlike LuminaryWindow, this builds a new scene and engine on every call;
                    // nothing here keeps a reference to it.
                    return new SceneManager(CreateLuminaryWindowEngineNew(), _saveLoadSceneObject, _settingsService);
                case LogicalTreeType.ImportObjectWindow:
                    return new SceneManager(new Engine(EngineConfiguration.Import(), _settingsService, _backgroundTaskManager, EnvironmentLightSettings.ObjectsWindowLightSettings, isDev), _saveLoadSceneObject, _settingsService);
                default:
                    return _sceneManager ?? (_sceneManager = new SceneManager(new Engine(EngineConfiguration.Default(), _settingsService, _backgroundTaskManager, null, isDev), _saveLoadSceneObject, _settingsService));
            }
        }

        private Engine CreateLuminaryWindowEngineNew()
        {
            var engine = new Engine(EngineConfiguration.LuminaryWindow(), _settingsService, _backgroundTaskManager, EnvironmentLightSettings.LuminariesWindowLightSettings, Helper.IsDevelopingMode);
            // Camera input is switched off, so the view stays at (0,0,-1) looking at the origin,
            // along +Z.
            engine.ActiveViewPort.SetCameraReceiveInput(false);
            engine.ActiveViewPort.SetCameraLookFrom(new System.Numerics.Vector3(0, 0, -1));
            engine.ActiveViewPort.SetCameraLookTo(System.Numerics.Vector3.Zero);
            return engine;
        }
    }
}
