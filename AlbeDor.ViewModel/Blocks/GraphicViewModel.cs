/*
 * Connects a native 3D render window to the WPF view. It takes the window handle and size from the
 * view, and starts the scene engine once the view is loaded and a room exists. Mouse and keyboard
 * input arrive through MouseEvent or CtrlAltShift, are written into one shared InputEventsArgs,
 * and go to the engine first; the on-screen tool components get them only when the engine did not
 * handle them. The components are created in EngineInit, so input paths first check the
 * initialized flag or that the component list exists. Room and room-state events keep the cached
 * manipulation type, the selection lock and the components in step, while engine cursor events
 * pick the cursor and track which scene object is under the pointer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Forms;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Engine3D.CameraManagement.Settings;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.UI.ResourcesEmbedded;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks.Components;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using AlbeDor.ViewModel.Utils.CustomEventArgs;
using NLog;

namespace AlbeDor.ViewModel.Blocks
{
    using Rooms = AlbeDor.Model.Rooms.Rooms;
    /// <summary>
    /// Dispose stops an initialized engine and detaches the room-change and engine-cursor handlers,
    /// so an instance should be disposed when its view goes away.
    /// </summary>
    public class GraphicViewModel : BlockVM, IDisposable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly ISelection _selection;
        private readonly ISettingsService _settingsService;
        private readonly ILayerManager _layerManager;
        private readonly SceneManager _sceneManager;
        private readonly RasterManager _rasterManager;
        private readonly IAddressingManager _addressingManager;
        private readonly IRoomManager _roomManager;
        private readonly IProjectManager _projectManager;
        private readonly IGizmoProcessor _gizmoProcessor;
        /// <summary>
        /// A single instance reused for every input event: MouseEvent and CtrlAltShift overwrite it
        /// in place, so its contents only describe the event currently being processed.
        /// </summary>
        private readonly InputEventsArgs _inputEventArgs;
        private readonly IInteractionService _interactionService;
        /// <summary>
        /// Filled once by InitCursors in the constructor; Engine_CursorChanged reads it with the
        /// indexer, which relies on every cursor type it uses having been added there.
        /// </summary>
        private readonly Dictionary<CursorTypes, Cursor> _cursors;
        private readonly LightZoneVisualizer _lightZoneVisualizer;

        private Cursor _cursor;
        /// <summary>
        /// Set to true only by EngineInit after the engine accepts the window handle; it guards the
        /// methods that use the engine or the components.
        /// </summary>
        private bool _isEngineInitialized;
        /// <summary>
        /// Recomputed in RoomStateOnChange; when true, a left press does not show the frame
        /// selection and a left release on an object does not select it.
        /// </summary>
        private bool _disableSelection;
        private bool _viewLoaded;
        private bool _isLeftMouseButtonDown;
        /// <summary>
        /// Instance id from the engine's last pick: values above zero name a scene object,
        /// Engine_CursorChanged writes -1 when picking stops, and 0 is the start value.
        /// </summary>
        private int _lastPickedInstanceId;

        private BaseComponentVM _cmpGizmo;
        private BaseComponentVM _cmpAimingPoint;
        private BaseComponentVM _cmpAddAttach;
        private BaseComponentVM _cmpProject;
        private BaseComponentVM _cmpSelectionBox;
        private BaseComponentVM _cmpSelectionFrame;
        private BaseComponentVM _cmpPivotGizmo;
        private BaseComponentVM _cmpRuler;
        private BaseComponentVM _cmpAttachPivot;
        /// <summary>
        /// Null until EngineInit runs, which is why RoomStateOnChange checks it; the list order is
        /// the order in which components receive mouse events.
        /// </summary>
        private List<BaseComponentVM> _allComponents;

        /// <summary>
        /// The manipulation type last applied by RoomStateOnChange; comparing against it lets the
        /// ruler be hidden only when the type actually changes.
        /// </summary>
        private ManipulationTypes _manipType;
        private IntPtr _intPtr;
        private Room _currentRoom;
        private bool _isLoading;
        private bool _specialMouseModeOn;
        private string _loadingMessage;
        private List<BaseButtonVM> _contextMenuItems;
        private Visibility _visible;
        private bool _fclVisibility;
        private bool _isEnginePaused;

        public event EventHandler<SceneObjectIsUnderCursorEventArgs> SceneObjectIsUnderCursor;
        /// <summary>
        /// Starts at 1 by 1 so the engine never sees a zero size before the view reports one.
        /// </summary>
        private Vector2 _size = new Vector2(1);
        public event Action<double> SizeChanged;
        public event EventHandler<bool> MouseStateChanged;

        public GraphicViewModel(
            ISelection selection,
            ISettingsService settingsService,
            ILayerManager layerManager,
            SceneManager logicalTree,
            RasterManager rasterManager,
            IAddressingManager addressingManager,
            IRoomManager roomManager,
            IProjectManager projectManager,
            IGizmoProcessor gizmoProcessor,
            IEngineContextMenuService contextMenuService,
            IInteractionService interactionService)
        {
            // Every dependency except the context menu service is required; a null one throws
            // here, before any event subscription is made.
            _layerManager = layerManager ?? throw new ArgumentNullException(nameof(layerManager));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _sceneManager = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
            _rasterManager = rasterManager ?? throw new ArgumentNullException(nameof(rasterManager));
            _roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));
            _gizmoProcessor = gizmoProcessor ?? throw new ArgumentNullException(nameof(gizmoProcessor));
            _projectManager = projectManager ?? throw new ArgumentNullException(nameof(projectManager));
            ProjectManager = projectManager;
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            InteractionService = interactionService;
            SceneManager = _sceneManager;
            _addressingManager = addressingManager ?? throw new ArgumentNullException(nameof(addressingManager));
            _lightZoneVisualizer = new LightZoneVisualizer(_sceneManager, _selection, _roomManager);
            
            ContextMenuItems = new List<BaseButtonVM>();
            _cursors = new Dictionary<CursorTypes, Cursor>();
            // The cursors must exist before any engine cursor event can arrive, because
            // Engine_CursorChanged looks them up by key without checks.
            InitCursors();

            // The context menu service is optional; when present it is handed
            // UpdateContextMenuItems as its UpdateMenu callback, so it decides when the items are
            // rebuilt.
            if (contextMenuService != null)
            {
                contextMenuService.UpdateMenu = UpdateContextMenuItems;
            }

            // OnRoomChanged moves the room-state subscriptions to each new room; Dispose removes
            // this handler.
            _roomManager.RoomChanged += OnRoomChanged;
            _inputEventArgs = new InputEventsArgs();

            SpecialMouseModeOn = true;

            if (_roomManager.CurrentRoomType != Rooms.Scene)
            {
                _fclVisibility = false;
            }

            _roomManager.UseFakeColorsChanged += OnFakeColorsChanged;
        }
        /// <summary>
        /// FclVisibility reads the flag straight from the room manager, so raising the notification
        /// is what makes bindings pick up the new value.
        /// </summary>
        private void OnFakeColorsChanged()
        {
            _fclVisibility = _roomManager.UseFakeColors;
            NotifyPropertyChanged(nameof(FclVisibility));
        }

        /// <summary>
        /// Notifies only on a real change; the constructor turns it on.
        /// </summary>
        public bool SpecialMouseModeOn
        {
            get { return _specialMouseModeOn; }
            set
            {
                if (_specialMouseModeOn != value)
                {
                    _specialMouseModeOn = value;
                    NotifyPropertyChanged("SpecialMouseModeOn");
                }
            }
        }
        public List<BaseButtonVM> ContextMenuItems
        {
            get { return _contextMenuItems; }
            set
            {
                _contextMenuItems = value;
                NotifyPropertyChanged(nameof(ContextMenuItems));
            }
        }

        /// <summary>
        /// Each read returns a new command wrapping MouseEvent, which ignores any argument that is
        /// not MouseEventParameters.
        /// </summary>
        public RelayCommand MouseEventCommand
        {
            get { return new RelayCommand(MouseEvent); }
        }
        public RelayCommand OnPaintCommand
        {
            get
            {
                return new RelayCommand((a) => OnPaint());
            }
        }

        /// <summary>
        /// A zero handle is ignored, so once a real window handle is set it cannot be cleared;
        /// EngineInit refuses to start without one.
        /// </summary>
        public IntPtr IntPtr
        {
            get => _intPtr; set
            {
                if (value == IntPtr.Zero)
                {
                    return;
                }
                _intPtr = value;
            }
        }
        /// <summary>
        /// Assigning either value tries to start the engine when a handle and a current room both
        /// exist; ActivateEngine does nothing once the engine is initialized.
        /// </summary>
        public bool ViewLoaded
        {
            get => _viewLoaded;
            set
            {
                _viewLoaded = value;
                if (IntPtr != IntPtr.Zero && _roomManager.CurrentRoom != null)
                {
                    ActivateEngine();
                }
            }
        }
        private bool EngineIsInitialized
        {
            get => _isEngineInitialized;
            set
            {
                if (_isEngineInitialized != value)
                {
                    _isEngineInitialized = value;
                    NotifyPropertyChanged(nameof(EngineIsInitialized));
                }
            }
        }
        /// <summary>
        /// The stored value is forced true while the engine is not initialized: before init,
        /// assigning false gives !false | false = true; after init it gives !true | false = false.
        /// Whenever the result is true the message is reset to the generic loading text.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = !EngineIsInitialized | value;
                if (_isLoading)
                {
                    LoadingMessage = Resources.Loading;
                }
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }
        /// <summary>
        /// Only a real change reaches the engine: true stops rendering and false starts it again.
        /// </summary>
        public bool IsEnginePaused
        {
            get { return _isEnginePaused; }
            set
            {
                if (_isEnginePaused == value)
                    return;

                _isEnginePaused = value;
                if (_isEnginePaused)
                    _sceneManager.Engine.StopRendering();
                else
                    _sceneManager.Engine.StartRendering();
            }
        }
        /// <summary>
        /// Hiding the view stops rendering and showing it restarts it, only when the value changes;
        /// the notification follows the engine call.
        /// </summary>
        public Visibility Visible
        {
            get => _visible;
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                if(Visible == Visibility.Visible)
                    _sceneManager.Engine.StartRendering();
                else
                    _sceneManager.Engine.StopRendering();
                NotifyPropertyChanged(nameof(Visible));
            }
        }
        /// <summary>
        /// Read from the room manager on every access rather than from a cached field.
        /// </summary>
        public bool FclVisibility => _roomManager.UseFakeColors;

        public SceneManager SceneManager { get; }
        public IInteractionService InteractionService { get; }
        public IProjectManager ProjectManager { get; }

        public string LoadingMessage { get => _loadingMessage; set { _loadingMessage = value; NotifyPropertyChanged(nameof(LoadingMessage)); } }

        #region Size
        /// <summary>
        /// Each dimension is clamped to at least 1 before the engine is resized with truncated
        /// integers; for example (0, 300.7) becomes (1, 300.7), the engine gets 1 by 300, and
        /// SizeChanged receives 1.
        /// </summary>
        public Vector2 Size
        {
            get => _size;
            set
            {
                _size = value;

                var xsize = Math.Max(1, _size.X);
                var ysize = Math.Max(1, _size.Y);
                _size = new Vector2(xsize, ysize);

                _sceneManager.ResizeEngine((int)_size.X, (int)_size.Y);
                SizeChanged?.Invoke(_size.X);
            }
        }
        #endregion

        /// <summary>
        /// Ignores a value equal to the current cursor, and ignores every value while the current
        /// cursor is the WinForms wait cursor; ResetCustomCursor writes the field directly to
        /// replace the cursor in either case.
        /// </summary>
        public Cursor CustomCursor
        {
            get => _cursor;
            set
            {
                if (_cursor != value && _cursor != Cursors.WaitCursor)
                {
                    _cursor = value;
                    NotifyPropertyChanged(nameof(CustomCursor));
                }
            }
        }
        public void ResetCustomCursor()
        {
            _cursor = Cursors.Arrow;
            NotifyPropertyChanged(nameof(CustomCursor));
        }
        /// <summary>
        /// Keyboard modifier input; dropped entirely until the engine is initialized, since the
        /// components do not exist before then.
        /// </summary>
        public void CtrlAltShift(InputEvent iEvent)
        {
            if (!_isEngineInitialized)
            {
                return;
            }

            // The engine sees the keyboard state first, then every component that asks for
            // control-key events, in list order.
            _inputEventArgs.FromKeyboard(iEvent);
            _sceneManager.Engine.OnInputEvent(_inputEventArgs);

            foreach (var c in _allComponents.Where(h => h.IsControlsNeeded))
            {
                c.OnControlsEvent(iEvent);
            }

            // Any Key event resets the gizmo in the current room's state, so a current room must
            // exist once the engine is running.
            if (iEvent.Type == InputEventType.Key)
            {
                _roomManager.CurrentRoom.RoomState.ResetGizmo();
            }
        }
        public void Dispose()
        {
            _roomManager.RoomChanged -= OnRoomChanged;
            if (_isEngineInitialized)
            {
                _sceneManager.StopEngine();
            }
            _sceneManager.EngineCursorChanged -= Engine_CursorChanged;
        }
        /// <summary>
        /// Shows the projection component for the raster chosen from the current room; isEditable
        /// is applied to both the component and the raster.
        /// </summary>
        public void StartProjectioning(bool isEditable, bool considerPixelsCountInLamp = true)
        {
            var component = (ProjectionComponentVM)_cmpProject;
            // The selection box is hidden first, even when no raster is found below and the method
            // returns early.
            if (_cmpSelectionBox.IsVisible)
            {
                _cmpSelectionBox.Hide();
            }
            // These flags are set before the raster lookup, so they stay on the component even
            // when the method returns without a raster.
            component.IsEditable = isEditable;
            component.ConsiderPixelsCountInLamp = considerPixelsCountInLamp;
            Raster raster = null;
            // The projected raster comes from the room: the raster room prefers the temporary raster
            // and otherwise takes the first selected Raster, the engineering room takes the lamp
            // projection, and every other room leaves it null so the method returns without
            // changes.
            if (_roomManager.CurrentRoomType == Rooms.Raster)
            {
                raster = _rasterManager.TempRaster ??
                    _selection.Objects.OfType<Raster>().FirstOrDefault();
            }
            else if (_roomManager.CurrentRoomType == Rooms.Engineering)
            {
                raster = _addressingManager.AddressingCreationParams?.LampProjection;
            }
            if (raster == null)
            {
                return;
            }
            raster.IsEditable = isEditable;
            component.Raster = raster;
            // Shown only when something is selected; if the component is already visible, only its
            // raster is replaced.
            if (!component.IsVisible && _selection.Type != SelectionType.None)
            {
                component.Show();
            }
        }
        /// <summary>
        /// Reverses StartProjectioning: the selection box comes back if anything is selected, and
        /// the projection component is hidden and loses its raster.
        /// </summary>
        public void StopProjectioning()
        {
            var component = _cmpProject as ProjectionComponentVM;
            if (!_cmpSelectionBox.IsVisible && _selection.Type != SelectionType.None)
            {
                _cmpSelectionBox.Show();
            }           
            if (component != null && component.IsVisible)
            {
                component.Hide();
                component.Raster = null;
            }
        }

        /// <summary>
        /// A null room is ignored, which leaves the previous room's subscriptions in place;
        /// otherwise the three room-state handlers move from the old room to the new one.
        /// </summary>
        private void OnRoomChanged(Room room)
        {
            if (room == null)
            {
                return;
            }
            if (_currentRoom != null)
            {
                _currentRoom.RoomState.ManipTypeSelLevelChanged -= OnRoomStateChanged;
                _currentRoom.RoomState.ReferenceSystemChanged -= OnRoomStateChanged;
                _currentRoom.RoomState.TransformationCenterChanged -= OnRoomStateChanged;
            }
            _currentRoom = room;
            // Runs before the handlers are attached so the components and cached flags reflect the
            // new room immediately, not at its first state change.
            RoomStateOnChange();
            _currentRoom.RoomState.ManipTypeSelLevelChanged += OnRoomStateChanged;
            _currentRoom.RoomState.ReferenceSystemChanged += OnRoomStateChanged;
            _currentRoom.RoomState.TransformationCenterChanged += OnRoomStateChanged;
        }
        private void OnRoomStateChanged(object sender, EventArgs e)
        {
            RoomStateOnChange();  
        }
        /// <summary>
        /// Converts view mouse or key parameters into the shared input args and passes them on to
        /// OnInputEvent.
        /// </summary>
        private void MouseEvent(object obj)
        {
            if (!(obj is MouseEventParameters mEvent))
            {
                return;
            }

            // The left-button state is remembered for Engine_CursorChanged, which shows the
            // smaller move and rotate cursors while the button is held.
            if (mEvent.EventType == InputEventType.LeftButton)
            {
                _isLeftMouseButtonDown = mEvent.Down;
            }
            if (mEvent.EventType == InputEventType.Key)
            {
                _inputEventArgs.FromKey(mEvent.EventType, mEvent.KeyCode, mEvent.Down);
            }
            else
            {
                _inputEventArgs.FromMouse(mEvent.EventType, mEvent.Down, mEvent.MousePosition, mEvent.Wheel, mEvent.IsLoopBack);
            }
            OnInputEvent(_inputEventArgs);
        }
        private void OnPaint()
        {
            _sceneManager.Engine.WindowPainted();
        }

        /// <summary>
        /// Rebuilds the menu in place: one submenu for the viewport view type, one for its fill
        /// mode, and a command to recalculate lighting.
        /// </summary>
        private void UpdateContextMenuItems()
        {
            ContextMenuItems.Clear();

            var viewport = _sceneManager.Engine.GetCurrentViewportSettings();

            ContextMenuItems.Add(CreateMenuItemTemplate(viewport.ViewType));
            ContextMenuItems.Add(CreateMenuItemTemplate(viewport.FillMode));

            var menuItem = new ButtonVM(Resources.RecalculateLight, new Command(() =>
            {
                _sceneManager.Engine.RecalculateLight();
            }));
            ContextMenuItems.Add(menuItem);

            // Clear and Add keep the same list instance, so the change has to be announced
            // explicitly for bindings to refresh.
            NotifyPropertyChanged(nameof(ContextMenuItems));
        }
        /// <summary>
        /// The parent item's command does nothing; choosing a value happens only through the
        /// subitems added by AddsubItems.
        /// </summary>
        private BaseButtonVM CreateMenuItemTemplate(EnumParam param)
        {
            var result = new ButtonVM(param.Name, new Command(() =>
            {
                return;
            }));
            AddsubItems(result, param);
            return result;
        }
        /// <summary>
        /// Adds one selectable subitem per value of the parameter's enum, marking the current value
        /// as selected; with three values and the second current, three items appear and only the
        /// second is checked. Each lambda captures its own loop value, so clicking an item assigns
        /// exactly that value.
        /// </summary>
        private static void AddsubItems(ButtonVM result, EnumParam param)
        {
            foreach (var value in Enum.GetValues(param.EnumType))
            {
                var subMenu = new ButtonVM(Helper.GetEnumFriendlyName((Enum)value), new Command(() =>
                {
                    param.Value = (Enum)value;
                }))
                { IsSelectable = true, IsSelected = object.Equals(param.Value, value) };
                result.SubItems.Add(subMenu);
            }
        }
        /// <summary>
        /// Pushes the current room's manipulation type and pivot flag to every component that wants
        /// room state, then refreshes the cached manipulation type and the selection lock.
        /// </summary>
        private void RoomStateOnChange()
        {
            // Read before the component check, so _currentRoom must already be set; OnRoomChanged
            // sets it before calling, and EngineInit calls only when it is not null.
            var manipType = _currentRoom.RoomState.ManipulationType;

            if (_allComponents == null)
            {
                return;
            }

            foreach (var c in _allComponents.Where(h => h.IsRoomStateNeeded))
            {
                c.OnRoomStateChanged(manipType, _currentRoom.RoomState.IsPivotSelected);
            }

            // The ruler is hidden whenever the type switches to anything other than
            // SelectLightRectangle; OnMouseLeftDown shows it in that mode.
            if (_manipType != manipType)
            {
                _manipType = manipType;
                if (_manipType != ManipulationTypes.SelectLightRectangle)
                {
                    _cmpRuler.Hide();
                }
            }

            // Selection stays off in the start and documentation rooms and in the two modes where
            // a click attaches an object or selects a light rectangle.
            _disableSelection = _currentRoom.Type == Rooms.Start
                || _currentRoom.Type == Rooms.Documentation
                || _manipType == ManipulationTypes.AttachToSurface
                || _manipType == ManipulationTypes.SelectLightRectangle;
        }
        /// <summary>
        /// Central input path: it prepares the components, lets the engine handle the event,
        /// reports what is under the cursor, and only then gives unhandled input to the components
        /// and the click logic.
        /// </summary>
        private void OnInputEvent(InputEventsArgs args)
        {
            if (!_isEngineInitialized)
            {
                return;
            }
            
            if (args.Type == InputEventType.MouseOut)
            {
                // On MouseOut the Down flag is raised as the mouse capture state through
                // MouseStateChanged.
                OnMouseStateChanged(args.Down);
            }
            
            if (args.Type == InputEventType.LeftButton)
            {
                if (args.Down)
                {
                    // On left press, before the engine sees the event, the gizmo, projection and
                    // aiming point components learn whether the press began on an object already
                    // in the selection.
                    bool objectIsPickedAndInSelection = _selection.FindAssociatedSceneObjectInSelection(_sceneManager.LastInstanceUnderCursor) != null;                    
                    
                    ((GizmoComponentVM)_cmpGizmo).IsObjectPicked = objectIsPickedAndInSelection;
                    ((ProjectionComponentVM)_cmpProject).IsObjectPicked = objectIsPickedAndInSelection;
                    ((AimingPointComponentVM)_cmpAimingPoint).IsObjectPicked = objectIsPickedAndInSelection;
                }
                else
                {
                    // On left release any running transformation is ended before the engine
                    // processes the release.
                    _sceneManager.EndTransformation();
                }
            }

            // The shared args instance is the one MouseEvent filled, so the engine sees the same
            // event as args.
            var handledByEngine = _sceneManager.Engine.OnInputEvent(_inputEventArgs);

            if (args.Type == InputEventType.DoubleClick)
            {
                // A double click moves the camera to an object or to the selection bounds, whether
                // or not the engine handled the click.
                DefineBoxForBestView();
            }
            if (args.Type == InputEventType.Query)
            {
                OutputInfoAboutInstanceUnderCursor(args);
                // Query reports what is under the cursor; if an object is waiting to be added and
                // the add component is hidden, it is put in add mode, given this event and shown.
                if (_sceneManager.ObjectToAdd != null && !_cmpAddAttach.IsVisible)
                {
                    ((AddAttachRotateObjComponentVM)_cmpAddAttach).IsAddObjectState = true;
                    _cmpAddAttach.OnMouseEvent(args);
                    _cmpAddAttach.Show();
                }
            }
            else if (args.Type == InputEventType.ExclusiveQuery)
            {
                OutputInfoAboutInstanceUnderCursor(args);
            }

            if (handledByEngine)
            {
                //mouseMove event must be reset after rotating camera => but not on all components,
                //because attaching component must track mouse positions
                if (args.Type == InputEventType.LeftButton && args.Down == false)
                {
                    _cmpAddAttach.OnMouseEvent(args); 
                }
                return;
            }

            //send input on components
            foreach (var c in _allComponents)
            {
                if (c.IsMouseNeeded)
                {
                    c.OnMouseEvent(args);
                }
            }

            // Click handling runs after the components, so they have already reacted to the same
            // press or release.
            if (args.Type == InputEventType.LeftButton)
            {
                if (args.Down)
                {
                    OnMouseLeftDown();
                }
                else
                {
                    OnMouseLeftUp();
                }
            }
        }
        private void OnMouseLeftUp()
        {
            SelectLastPickedSceneObject();
        }
        /// <summary>
        /// On left release, empty space clears the selection; a hit selects that object unless an
        /// attach or light-rectangle mode or the selection lock is active.
        /// </summary>
        private void SelectLastPickedSceneObject()
        {
            // In the documentation room a click never changes the selection, not even on
            // empty space.
            if (_roomManager.CurrentRoomType == Rooms.Documentation)
            {
                return;
            }
            // Clearing on empty space does not check the manipulation type or the selection lock.
            if (_sceneManager.LastInstanceUnderCursor == null)
            {
                HistoryCommandBuilder.Current.SelectObjects(Array.Empty<LCObject>(), true);
            }
            else if (_manipType != ManipulationTypes.AttachToSurface &&
                _manipType != ManipulationTypes.SelectLightRectangle && !_disableSelection)
            {
                HistoryCommandBuilder.Current.SelectObjects(new[] { _sceneManager.LastInstanceUnderCursor }, true);
            }
        }
        /// <summary>
        /// On an unhandled left press, attach mode attaches the object under the cursor if the
        /// current room allows it; the ruler follows the light-rectangle mode and the frame
        /// selection starts unless selection is locked.
        /// </summary>
        private void OnMouseLeftDown()
        {
            if (_sceneManager.LastInstanceUnderCursor != null
                && _roomManager.CurrentRoom.IsAvailable(_sceneManager.LastInstanceUnderCursor)
                && _manipType == ManipulationTypes.AttachToSurface)
            {
                AttachObjectToSurface(_sceneManager.LastInstanceUnderCursor);
            }

            if (_manipType == ManipulationTypes.SelectLightRectangle)
            {
                _cmpRuler.Show();
            }
            else
            {
                _cmpRuler.Hide();
            }

            if (!_disableSelection)
            {
                _cmpSelectionFrame.Show();
            }
        }

        /// <summary>
        /// Stores the resolved object on the scene manager; when none resolves nothing is shown,
        /// otherwise the pivot attach component is shown if a pivot is selected, else the attach
        /// component in attach (not add) mode.
        /// </summary>
        private void AttachObjectToSurface(LCSceneObject sceneObject)
        {
            _sceneManager.AttachObject = ResolveAttachObject(sceneObject);

            if (_sceneManager.AttachObject != null)
            {
                if (_currentRoom.RoomState.IsPivotSelected)
                {
                    _cmpAttachPivot.Show();
                }
                else
                {
                    var component = (AddAttachRotateObjComponentVM)_cmpAddAttach;
                    component.IsAddObjectState = false;
                    component.Show();
                }
            } 
        }
        /// <summary>
        /// With a single selected instance and no pivot, attaching applies to top-level objects or
        /// to a cluster one level up; in every other selection case the picked object itself is
        /// used.
        /// </summary>
        private LCSceneObject ResolveAttachObject(LCSceneObject sceneObject)
        {
            if (_selection.Type == SelectionType.SingleInstance && !_currentRoom.RoomState.IsPivotSelected)
            {
                if (sceneObject.Parent == null)
                {
                    return sceneObject; //на текущем уровне
                }

                if (sceneObject.Parent is LCBaseCluster)
                {
                    return sceneObject.Parent; //первый уровень кластера
                }
                return null; //глубина 2+, не поддерживается
            }

            return sceneObject;
        }

        /// <summary>
        /// Camera focus on double click, tried in order: the object under the cursor, then the
        /// selection bounds when no pick id is stored, then the object with the last picked id.
        /// </summary>
        private void DefineBoxForBestView()
        {
            if (!_isEngineInitialized)
            {
                return;
            }
            //Determine box to zoom
            PositioningTypes mode = _roomManager.CurrentRoom.RoomState.PositioningType;
            if (_sceneManager.LastInstanceUnderCursor != null)
            {
                _sceneManager.CameraToObject(_sceneManager.LastInstanceUnderCursor, mode);
            }
            else if (_lastPickedInstanceId <= 0)
            {
                // An empty selection passes BoundingBox.Zero instead of asking the selection for
                // bounds.
                _sceneManager.CameraToBoundingBox(_selection.Type == SelectionType.None ? BoundingBox.Zero : _selection.GetBounds(),
                    mode);
            }
            else
            {
                _sceneManager.CameraToObject(_sceneManager.GetSceneObjectByInstanceId(_lastPickedInstanceId), mode);
            }
        }
        /// <summary>
        /// Raises SceneObjectIsUnderCursor with the name, attach position, light intensity and
        /// camera distance of the object under the cursor, or with empty values when there is none.
        /// </summary>
        private void OutputInfoAboutInstanceUnderCursor(InputEventsArgs args)
        {
            LCSceneObject instance = null;

            // Выбираем объект под курсором
            if (_sceneManager.LastInstanceUnderCursor != null)
            {
                instance = _sceneManager.LastInstanceUnderCursor;
            }
            else if (_lastPickedInstanceId > 0)
            {
                var pickedObject = _sceneManager.GetSceneObjectByInstanceId(_lastPickedInstanceId);
                if (pickedObject != null)
                {
                    // Если найден объект, берем его или его фиксированного родителя
                    instance = pickedObject.GetAllParents().LastOrDefault(x => x.IsFixed) ?? pickedObject;
                }
            }

            // Если объект не найден, отправляем информацию об отсутствии объекта
            if (instance == null)
            {
                Notify(string.Empty, Vector3.Zero, string.Empty, 0f);
                return;
            }

            // Получение трансформации для положения объекта
            var transform = _sceneManager.Engine.GetAttachTransform(
                args.Location,
                _projectManager.SceneWidth,
                _projectManager.SceneLength
            );

            // Информация о яркости света под курсором
            var lightIntensity = _sceneManager.GetLightIntensityUnderCursor();

            // Позиция камеры
            var cameraPosition = _sceneManager.Engine.GetCameraPosition();
            // A camera exactly at the origin is reported as distance -1 instead of a measured
            // length.
            var distance = cameraPosition.Equals(Vector3.Zero)
                ? -1f
                : Vector3.Distance(cameraPosition, transform.Position);

            Notify(instance.Name, transform.Position, lightIntensity, distance);
        }
        private void Notify(string name, Vector3 position, string lightIntensity, float distance)
        {
            var args = new SceneObjectIsUnderCursorEventArgs(name, position, lightIntensity, distance);
            SceneObjectIsUnderCursor?.Invoke(this, args);
        }
        /// <summary>
        /// Runs at most once successfully: it binds the engine to the window handle, creates the
        /// tool components and applies any room state that arrived earlier. On failure it logs,
        /// leaves the engine uninitialized and shows the not-initialized message.
        /// </summary>
        private void EngineInit()
        {
            if (_isEngineInitialized)
            {
                return;
            }
            // The cursor handler is attached before the handle checks, so it is in place whether
            // or not initialization succeeds.
            _sceneManager.EngineCursorChanged += Engine_CursorChanged;

            IsLoading = true;
            if (IntPtr == IntPtr.Zero)
            {
                _logger.Error("Window's HWND is not specified");
                LoadingMessage = Resources.NotInitialized3D;
                EngineIsInitialized = false;
                IsLoading = false;
                return;
            }
            if (!_sceneManager.Engine.SetWindow(IntPtr, out var error))
            {
                _logger.Error("Error: Engine init error: " + error);
                EngineIsInitialized = false;
                IsLoading = false;
                LoadingMessage = Resources.NotInitialized3D;
                return;
            }

            // Every component shares the same selection, scene manager and services, so they all
            // act on one scene and one selection.
            _cmpGizmo = new GizmoComponentVM(_selection, _layerManager, _sceneManager, _roomManager, _gizmoProcessor, _settingsService, _interactionService);
            _cmpAimingPoint = new AimingPointComponentVM(_selection, _sceneManager, _projectManager, _roomManager);
            _cmpAddAttach = new AddAttachRotateObjComponentVM(_sceneManager, _projectManager, _gizmoProcessor, _selection,_settingsService, _roomManager);
            _cmpAttachPivot = new AttachPivotPointComponentVM(_sceneManager, _projectManager, _selection);
            _cmpProject = new ProjectionComponentVM(_selection, _sceneManager, _roomManager, _settingsService);
            _cmpSelectionBox = new SelectionBoxComponentVM(_selection, _sceneManager.Engine, _settingsService);
            _cmpSelectionFrame = new FrameSelComponentVM(_selection, _sceneManager, _roomManager);
            _cmpPivotGizmo = new PivotPointComponentVM(_selection, _sceneManager, _roomManager, _gizmoProcessor, _settingsService);
            _cmpRuler = new RulerComponentVM(_sceneManager, _roomManager, _projectManager, _selection);

            _allComponents = new List<BaseComponentVM>
            {
                _cmpGizmo,
                _cmpProject,
                _cmpRuler,
                _cmpAddAttach,
                _cmpAimingPoint,
                _cmpAttachPivot,
                _cmpPivotGizmo,
                _cmpSelectionBox,
                _cmpSelectionFrame
            };

            // The field is set directly, so the following IsLoading = false evaluates to !true |
            // false = false and hides the loading state.
            _isEngineInitialized = true;
            IsLoading = false;
            // A room may have been set before the engine started; replaying its state brings the
            // new components up to date.
            if (_currentRoom != null)
            {
                RoomStateOnChange();
            }
        }

        /// <summary>
        /// Поддерживает курсор, изменяемый в 3D-движке
        /// </summary>
        private void Engine_CursorChanged(object sender, CursorChangeEventArgs e)
        {
            // CapturedVcl and OverVcl mean a manipulator is grabbed or hovered, Pick means the
            // engine has picked under the cursor, and any other state clears the pick.
            switch (e.CursorState)
            {
                case CursorState.CapturedVcl:
                case CursorState.OverVcl:
                    switch(_currentRoom.RoomState.ManipulationType)
                    {
                        case ManipulationTypes.Translate:
                        case ManipulationTypes.AxisMove:
                        case ManipulationTypes.PlaneMove:
                            // Hovering gives the small move cursor and a grab gives the large one;
                            // every manipulation type not listed falls to the rotate cursors.
                            CustomCursor = e.CursorState == CursorState.OverVcl ? _cursors[CursorTypes.MoveSmall] : _cursors[CursorTypes.Move];
                            break;
                        case ManipulationTypes.AimingPoint:
                            CustomCursor = _cursors[CursorTypes.Pick];
                            break;
                        case ManipulationTypes.Scale:
                            CustomCursor = _cursors[CursorTypes.Scale];
                            break;
                        default:
                            CustomCursor = e.CursorState == CursorState.OverVcl ? _cursors[CursorTypes.RotateSmall] : _cursors[CursorTypes.Rotate];
                            break;
                    }                      
                    break;
                case CursorState.Pick:
                    // The object under the cursor is looked up again only when the picked id
                    // changes, so repeated Pick events for the same id reuse the cached object.
                    var instanceId = _sceneManager.Engine.GetPickedInstanceId();
                    if (_lastPickedInstanceId != instanceId)
                    {
                        _lastPickedInstanceId = instanceId;

                        _sceneManager.LastInstanceUnderCursor = instanceId > 0
                            ? (LCSceneObject)_sceneManager.GetSceneObjectByInstanceId(instanceId)
                            : null;
                        
                        if (_sceneManager.LastInstanceUnderCursor != null)
                        {
                            // The picked object is mapped through the room's selectable objects;
                            // if the room does not offer it, the result is null and the arrow
                            // cursor is shown.
                            _sceneManager.LastInstanceUnderCursor = _roomManager.CurrentRoom
                                .GetSelectableSceneObjectsFromViewPorts([_sceneManager.LastInstanceUnderCursor]).FirstOrDefault() as LCSceneObject;
                        }
                    }
                    if (_sceneManager.LastInstanceUnderCursor == null)
                    {
                        CustomCursor = _cursors[CursorTypes.Arrow];
                        break;
                    }                      
                    // Over an object already in the selection with a gizmo visible, the cursor
                    // shows the current manipulation, using the small variant while the left
                    // button is held.
                    if (_cmpPivotGizmo.IsVisible || _cmpGizmo.IsVisible)
                    {
                        bool objectIsPickedAndInSelection = _selection.FindAssociatedSceneObjectInSelection(_sceneManager.LastInstanceUnderCursor) != null;
                        if (objectIsPickedAndInSelection)
                        {
                            var mt = _currentRoom.RoomState.ManipulationType;
                            if (mt == ManipulationTypes.Translate || mt == ManipulationTypes.AxisMove || mt == ManipulationTypes.PlaneMove)
                            {
                                CustomCursor = _isLeftMouseButtonDown ?
                                    _cursors[CursorTypes.MoveSmall] : _cursors[CursorTypes.Move];
                            }
                            else if (mt == ManipulationTypes.Scale)
                            {
                                CustomCursor = _cursors[CursorTypes.Scale];
                            }
                            else
                            {
                                CustomCursor = _isLeftMouseButtonDown ?
                                    _cursors[CursorTypes.RotateSmall] : _cursors[CursorTypes.Rotate];
                            }
                            break;
                        }
                    }
                    // In aiming-point mode only lamps show the pick cursor; every other pickable
                    // object shows the arrow.
                    if (_cmpAimingPoint.IsVisible && _currentRoom.RoomState.ManipulationType == ManipulationTypes.AimingPoint)
                    {
                        // Пока что разрешена ориентация только на лампы, поэтому строчка ниже справедлива
                        CustomCursor = _sceneManager.LastInstanceUnderCursor is LCLamp ? _cursors[CursorTypes.Pick] : _cursors[CursorTypes.Arrow];
                    }
                    else
                    {
                        CustomCursor = _cursors[CursorTypes.Pick];
                    }
                    break;
                case CursorState.GameMode:
                    CustomCursor = _cursors[CursorTypes.Game];
                    break;
                case CursorState.Hide:
                    CustomCursor = _cursors[CursorTypes.Hide];
                    break;
                default:
                    // Resetting the id to -1 makes the next Pick event look up the object again,
                    // even if it has the same id as before.
                    _sceneManager.LastInstanceUnderCursor = null;
                    _lastPickedInstanceId = -1;
                    CustomCursor = _cursors[CursorTypes.Arrow];
                    break;

            }
        }
        /// <summary>
        /// Loads the custom cursors from embedded resources and uses the standard WinForms arrow
        /// for Arrow; every type used in Engine_CursorChanged is added here.
        /// </summary>
        private void InitCursors()
        {
            _cursors.Add(CursorTypes.Move, ResourceHelper.GetResourceCursor("move.cur"));
            _cursors.Add(CursorTypes.MoveSmall, ResourceHelper.GetResourceCursor("move_s.cur"));
            _cursors.Add(CursorTypes.Pick, ResourceHelper.GetResourceCursor("pick.cur"));
            _cursors.Add(CursorTypes.Rotate, ResourceHelper.GetResourceCursor("rotate.cur"));
            _cursors.Add(CursorTypes.RotateSmall, ResourceHelper.GetResourceCursor("rotate_s.cur"));
            _cursors.Add(CursorTypes.Scale, ResourceHelper.GetResourceCursor("scale.cur"));
            _cursors.Add(CursorTypes.ScaleSmall, ResourceHelper.GetResourceCursor("scale_s.cur"));
            _cursors.Add(CursorTypes.Game, ResourceHelper.GetResourceCursor("game mode.cur"));
            _cursors.Add(CursorTypes.Hide, ResourceHelper.GetResourceCursor("empty.cur"));
            _cursors.Add(CursorTypes.Arrow, System.Windows.Forms.Cursors.Arrow);
        }
        /// <summary>
        /// Starts the engine only if it has not been initialized yet; EngineInit itself returns
        /// early as well.
        /// </summary>
        private void ActivateEngine()
        {
            if (!_isEngineInitialized)
            {
                EngineInit();
            }
        }
        /// <summary>
        /// Raises MouseStateChanged with the Down flag of a MouseOut event as the capture state.
        /// </summary>
        private void OnMouseStateChanged(bool isMouseCaptured)
        {
            MouseStateChanged?.Invoke(this, isMouseCaptured);
        }
    }
}
