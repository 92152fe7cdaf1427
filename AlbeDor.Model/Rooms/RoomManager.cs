/*
 * Keeps track of the current room and switches between rooms, and exposes display and light
 * switches that other parts subscribe to through events. Viewport layout, light switches, grid
 * visibility and signal level are stored in the project settings. Changing most of them pushes the
 * combined state to the main scene manager and then raises a matching event. Fake colours and the
 * device and selection switches live only in fields of this object. RoomsInit must build the room
 * table before ChangeRoom or GetRoom is used, and ChangeRoom stops the scene engine for the switch
 * and restarts it only if it was running.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.Global;
using System;

namespace AlbeDor.Model.Rooms
{
    using Helper = AlbeDor.Global.Helper;
    public class RoomManager : IRoomManager
    {
        /// <summary>
        /// The scene manager is taken once from the Main3DViewSingleton logical tree and shared by
        /// every room that works on the 3D scene. settingsService is not checked for null.
        /// </summary>
        public RoomManager(ILogicalTreeService logicalTreeService,
            ISettingsService settingsService,
            ILayoutManager layoutManager,
            ScenarioManager scenarioManager)
        {
            if(logicalTreeService == null) throw new ArgumentNullException(nameof(logicalTreeService));
            _sceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Main3DViewSingleton);
            _settingsService = settingsService;
            _layoutManager = layoutManager ?? throw new ArgumentNullException(nameof(layoutManager));
            _scenarioManager = scenarioManager ?? throw new ArgumentNullException(nameof(scenarioManager));
        }

        /// <summary>
        /// Like the other settings-backed setters, this casts GetSettings directly, so it throws
        /// NullReferenceException when no project settings are loaded. The getters return a default
        /// instead.
        /// </summary>
        public ViewportsLayoutType ViewPort
        {
            set
            {
                ((ProjectSettings)_settingsService.GetSettings(SettingsType.Project)).ActiveViewPort.Value = (int)value;
                OnRoomStateChanged();
                ViewPortChanged?.Invoke();
            }
            get
            {
                var settings = (ProjectSettings)_settingsService.GetSettings(SettingsType.Project);
                if(settings == null) return ViewportsLayoutType.OnePane;
                // The stored int is truncated to a byte before the enum cast, so a stored 257
                // reads back as 1.
                return (ViewportsLayoutType)(byte)settings.ActiveViewPort.Value;
            }
        }

        /// <summary>
        /// Включить/выключить ambient и directional lights
        /// </summary>
        public AmbientAndDirectionalLight AmbientAndDirectionalLightOnOff
        {
            set
            {
                ((ProjectSettings)_settingsService.GetSettings(SettingsType.Project)).AmbientAndDirectionalLightOnOff.Value = value;
                OnRoomStateChanged();
                AmbientAndDirectionalLightOnOffChanged?.Invoke();
            }
            get
            {
                var settings = (ProjectSettings)_settingsService.GetSettings(SettingsType.Project);
                if(settings == null) return AmbientAndDirectionalLight.Off;
                return (AmbientAndDirectionalLight)settings.AmbientAndDirectionalLightOnOff.Value;
            }
        }

        /// <summary>
        /// Включить выключить свет на таблицу
        /// </summary>
        public Light LightOnOff
        {
            set
            {
                ((ProjectSettings)_settingsService.GetSettings(SettingsType.Project)).LightOnOff.Value = value;
                // Turning the light on also turns fake colours off, which updates the scene
                // manager and raises UseFakeColorsChanged before the engine behaviours are pushed.
                if (value == Light.On)
                {
                    UseFakeColors = false;
                }
                OnRoomStateChanged();
                LightOnOffChanged?.Invoke();
            }
            get
            {
                var settings = (ProjectSettings)_settingsService.GetSettings(SettingsType.Project);
                if (settings == null) return Light.Off;
                return (Light)settings.LightOnOff.Value;
            }
        }

        /// <summary>
        /// Установить уровень сигнала
        /// </summary>
        public float SignalLevel
        {
            set
            {
                var settings = (ProjectSettings)_settingsService.GetSettings(SettingsType.Project);
                // Unlike the other settings setters, this returns silently without settings. It
                // does not push engine behaviours and raises no event in that case.
                if (settings == null || settings.SignalLevel == null) return;
                settings.SignalLevel.Value = value;
                SignalLevelChanged?.Invoke(value);
            }
            get
            {
                var settings = (ProjectSettings)_settingsService.GetSettings(SettingsType.Project);
                if (settings == null) return 1.0f;
                return (float)settings.SignalLevel;
            }
        }

        /// <summary>
        /// Классы команд передаются сразу во все внешние устройства, а ControlX команды - только в устройства, 
        /// объекты которых осветительные приборы являются дочерними прямыми или косвенными для объекта поверхности сегментированной на таблице
        /// </summary>
        public bool SendCommandsToDevices
        {
            set
            {
                // The next three switches are kept only in fields, not in project settings, and
                // their events fire on every assignment, even when the value does not change.
                _sendCommandsToDevices = value;
                SendCommandsToDevicesChanged?.Invoke();
            }
            get { return _sendCommandsToDevices; }
        }

        /// <summary>
        /// Включить свет только у выделенных светильников в таблице
        /// </summary>
        public bool OnlySelectedLuminariesAreOn
        {
            set
            {
                _onlySelectedLuminariesAreOn = value;
                LightSelectedChanged?.Invoke();
            }
            get { return _onlySelectedLuminariesAreOn; }
        }

        public bool HighlightLampFirstPixel
        {
            set
            {
                _highlightLampFirstPixel = value;
                HighlightLampFirstPixelChanged?.Invoke(_highlightLampFirstPixel);
            }
            get { return _highlightLampFirstPixel; }
        }

        public bool UseFakeColors
        {
            set
            {
                // Only a real change reaches the scene manager and raises the event.
                if (_useFakeColors == value) return;
                _useFakeColors = value;
                _sceneManager.SetUseFakeColors(_useFakeColors);
                UseFakeColorsChanged?.Invoke();
            }
            get { return _useFakeColors; }
        }

        public bool Grid3DVisibility
        {
            set
            {
                ((ProjectSettings)_settingsService.GetSettings(SettingsType.Project)).Grid3DVisibility.Value = value;
                OnRoomStateChanged();
                Grid3DVisibilityChanged?.Invoke();
            }
            get
            {
                var settings = (ProjectSettings)_settingsService.GetSettings(SettingsType.Project);
                if (settings == null) return true;
                return settings.Grid3DVisibility.Value;
            }
        }

        public event RoomChangedDelegate RoomChanged;

        public event Action ViewPortChanged;

        public event Action UseFakeColorsChanged;

        public event Action LightOnOffChanged;

        public event Action<float> SignalLevelChanged;

        public event Action SendCommandsToDevicesChanged;

        public event Action LightSelectedChanged;

        public event Action AmbientAndDirectionalLightOnOffChanged;

        public event Action Grid3DVisibilityChanged;

        public event Action<bool> HighlightLampFirstPixelChanged;

        public Rooms[] AvailableRooms { set; get; }

        public Room CurrentRoom { get; private set; }

        public Rooms CurrentRoomType { get; private set; }

        public Room GetRoom(Rooms rt) => _rooms[rt];

        public void ChangeRoom(Rooms r)
        {
            // A room that is not available is replaced by the first available one. With an empty
            // array this gives the enum's default value, which must still be a key of _rooms.
            if (!AvailableRooms.Contains(r))
            {
                r = AvailableRooms.FirstOrDefault(); 
            }
            UseFakeColors = false;
            // The engine is stopped before the old room leaves and the new layout loads.
            // StartEngine is called at the end only if this call reports that it stopped the
            // engine.
            var sceneStopped = _sceneManager.StopEngine();

            // On the first switch there is no current room, so no layout is saved.
            CurrentRoom?.Leaving();

            CurrentRoomType = r;
            CurrentRoom = _rooms[r];

            CurrentRoom.LoadLayout();

            RoomChanged?.Invoke(CurrentRoom);

            var settings = (ProjectSettings)_settingsService.GetSettings(SettingsType.Project);
            // The room type is written to project settings only when the application name is
            // "AlbeDor".
            if (settings != null && Helper.ApplicationName == "AlbeDor") // храним мод комнаты в настройках только для основного приложения.
            {
                settings.RoomType.Value = (int)CurrentRoomType;
            }

            // Subscribers get the current highlight flag again whenever the new room supports it.
            if(CurrentRoom.IsHighlightFirstPixelSupport)
                HighlightLampFirstPixelChanged?.Invoke(_highlightLampFirstPixel);

            if(sceneStopped) _sceneManager.StartEngine();
        }

        /// <summary>
        /// Builds seven rooms. The scene-based rooms share one scene manager, and the scenario and
        /// player rooms share the scenario manager. Calling this again replaces every Room, along
        /// with its history and RoomState, but leaves CurrentRoom pointing at the old object.
        /// </summary>
        public void RoomsInit(IModeAnalyzer modeAnalyzer, IProjectManager projectManager)
        {
            var startRoom = new StartRoom(_layoutManager, modeAnalyzer, projectManager);
            var sceneRoom = new SceneRoom(_sceneManager, _layoutManager, modeAnalyzer, projectManager);
            var scenario = new ScenarioRoom(_scenarioManager, _layoutManager, modeAnalyzer, projectManager);
            var rasterRoom = new RasterRoom(_sceneManager, _layoutManager, modeAnalyzer, projectManager);
            var engineeringRoom = new EngineeringRoom(_sceneManager, _layoutManager, modeAnalyzer, projectManager);
            var playerRoom = new PlayerRoom(_scenarioManager, _layoutManager, modeAnalyzer, projectManager);
            var documentationRoom = new DocumentationRoom(_sceneManager, _layoutManager, modeAnalyzer, projectManager);

            _rooms = new Dictionary<Rooms, Room>
            {
                { Rooms.Start, startRoom },
                { Rooms.Scene, sceneRoom },
                { Rooms.Scenario, scenario },
                { Rooms.Raster, rasterRoom },
                { Rooms.Engineering, engineeringRoom },
                { Rooms.Player, playerRoom },
                { Rooms.Documentation, documentationRoom }
            };
        }

        public void DeleteLayouts()
        {
            _rooms.ForEach(a => a.Value.DeleteLayout());
        }

        private void OnRoomStateChanged()
        {
            // The getters are re-read here, so all four values reach the engine together, each
            // with its fallback when settings are missing.
            _sceneManager.SetEngineBehaviors(Grid3DVisibility, LightOnOff, ViewPort, AmbientAndDirectionalLightOnOff);
        }

        private Dictionary<Rooms, Room> _rooms;

        private readonly SceneManager _sceneManager;
        private readonly ISettingsService _settingsService;
        private readonly ILayoutManager _layoutManager;

        private readonly ScenarioManager _scenarioManager;

        private bool _useFakeColors;

        private bool _onlySelectedLuminariesAreOn;

        private bool _highlightLampFirstPixel;

        private bool _sendCommandsToDevices;
    }
}
