/*
 * Shows and drives a gizmo for moving or rotating the pivot points of the selected objects, and
 * passes each gizmo drag to an IGizmoProcessor. OnRoomStateChanged and Update decide whether the
 * gizmo is visible, and Show places it from the first selected object. Show also records the
 * starting transforms that each drag is measured against. Mouse down and mouse up on the gizmo
 * wrap a drag in one history container. Selection and settings events are attached and detached
 * together through a guard flag, and they stay detached while a gizmo change is being processed.
 */
using DevExpress.Mvvm.DataAnnotations;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using GizmoController = AlbeDor.Engine3D.VCL.GizmoController;

namespace AlbeDor.ViewModel.Blocks.Components
{
    [POCOViewModel]
    public class PivotPointComponentVM : BaseComponentVM
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly GizmoParametersPreparer _manipulationParams;
        private readonly ISettingsService _settingsService;

        private ManipulationTypes _manipulationType;
        private bool _isPivotSelected;
        private Transforms _previousGizmoTransform;

        /// <summary>
        /// Snapshot of every selected object's pivot transform, keyed by object Id, taken in Show
        /// and passed as the initial values of each manipulation.
        /// </summary>
        private Dictionary<int, Transforms> _initPivotTransform;

        private readonly ISelection _selection;
        private readonly SceneManager _logicalTree;
        private readonly IGizmoProcessor _gizmoProcessor;
        private readonly IRoomManager _roomManager;
        private readonly PivotPointComponent _pivotPointComponent;
        private readonly ApplicationSettings _applicationSettings;

        /// <summary>
        /// Gizmo transform at the moment of Show; unlike _previousGizmoTransform, it does not
        /// change during a drag.
        /// </summary>
        private Transforms _initGizmoTransform;

        /// <summary>
        /// Modifier state of the last mouse event, used to notice when Shift or Ctrl has just been
        /// released.
        /// </summary>
        private KeyHold _lastKeyHold;

        public PivotPointComponentVM(ISelection selection, SceneManager logicalTree,
            IRoomManager roomManager, IGizmoProcessor gizmoProcessor, ISettingsService settingsService)
        {
            _roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
            _gizmoProcessor = gizmoProcessor ?? throw new ArgumentNullException(nameof(gizmoProcessor));
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));

            _pivotPointComponent = new PivotPointComponent
            {
                Type = ManipulationTypes.None
            };
            _pivotPointComponent.GizmoChanged += GizmoChanged;
            _pivotPointComponent.GizmoLeftMouseDown += OnGizmoLeftMouseDown;
            _pivotPointComponent.GizmoLeftMouseUp += OnGizmoLeftMouseUp;

            // The `as` cast leaves this null if the service returns another settings type; the
            // step code checks for null.
            _applicationSettings = _settingsService.GetSettings(SettingsType.Application) as ApplicationSettings;
            base._component = _pivotPointComponent;
            // Registering with the engine lets the component draw and raise the gizmo events
            // hooked above.
            _logicalTree.Engine.RegisterVcl(base._component);

            _manipulationParams = new GizmoParametersPreparer(_selection, roomManager);
            _previousGizmoTransform = Transforms.Identity();

            IsRoomStateNeeded = true;
            IsMouseNeeded = true;
            IsControlsNeeded = true;

            SubscriptionEvent();
        }

        public override void OnMouseEvent(InputEventsArgs me)
        {
            if (!IsVisible)
                return;

            // Event handlers are reattached here unless this is a left-button event with one of
            // these modifier states.
            if (!(me.Type == InputEventType.LeftButton 
                && (me.KeyHold == KeyHold.Shift || me.KeyHold.HasFlag(KeyHold.None))))
                SubscriptionEvent();

            if (me.KeyHold == KeyHold.None)
            {
                // When Shift or Ctrl has just been released, the gizmo is rebuilt from the current
                // selection.
                if (_lastKeyHold.HasFlag(KeyHold.Shift) 
                    || _lastKeyHold.HasFlag(KeyHold.Ctrl))
                    Show();
            }

            _lastKeyHold = me.KeyHold;
        }
        public override void Show()
        {
            GizmoController.GizmoArgs a;
            try
            {
                // Any failure to compute parameters, such as an empty selection, leaves the method
                // without showing the gizmo.
                a = _manipulationParams.GetParameters(_manipulationType, _selection.TransformationObjects.FirstOrDefault());
            }
            catch
            {
                return;
            }

            _initPivotTransform = new Dictionary<int, Transforms>();
            // Dictionary.Add throws if two transformation objects share an Id.
            foreach (var item in _selection.TransformationObjects)
                _initPivotTransform.Add(item.Id, item.PivotPoint.GetTransforms());

            _previousGizmoTransform = a.Transform;
            // Both start values are the same here, so the first drag step's delta is measured from
            // the placed gizmo.
            _initGizmoTransform = a.Transform;

            _pivotPointComponent.SetParameters(a);

            SetGizmoStep();

            base.Show();
        }
        public override void OnRoomStateChanged(ManipulationTypes mtp, bool isPivotSelected)
        {
            // The gizmo is hidden first, so any state that fails the checks below leaves it
            // hidden.
            Hide();

            _manipulationType = mtp;
            _isPivotSelected = isPivotSelected;

            if (_selection.Type == SelectionType.None
               || isPivotSelected == false)
                return;

            // The component type is set and the gizmo shown only for Translate and Rotate; other
            // modes stay hidden.
            if (mtp == ManipulationTypes.Translate
                || mtp == ManipulationTypes.Rotate)
            {
                _pivotPointComponent.Type = mtp;
                Show();
            }
        }
        private void OnGizmoLeftMouseDown()
        {
            _logicalTree.StartTransformation();
            // Every GizmoChanged call between this and mouse up is recorded inside one history
            // container.
            HistoryCommandBuilder.Current.OpenContainer();
        }
        private void OnGizmoLeftMouseUp()
        {
            HistoryCommandBuilder.Current.CloseContainer();
        }
        private void GizmoChanged(object sender, GizmoController.GizmoChangedEventArgs args)
        {
            // Handlers stay detached while processing, so selection or transform-box events raised
            // by the processor cannot re-enter Update or Show. Re-entering would hide the gizmo
            // and re-snapshot _initPivotTransform mid-drag. The finally block reattaches them.
            UnSubscriptionEvent();

            if(_applicationSettings != null)
            {
                _pivotPointComponent.RotateStep = _applicationSettings.RotateStepEnabled.Value ? LCMath.ToRadians(_applicationSettings.RotateStep.Value) : 0;
                _pivotPointComponent.TranslateStep = _applicationSettings.TranslateStepEnabled.Value ? _applicationSettings.TranslateStep.Value : 0;
            }

            var manipulationArgs = new ManipulationArgs()
            {
                InitGizmoValue = _initGizmoTransform,
                GizmoNewValue = new Transforms(args.Position, args.Orientation, args.Scale),
                GizmoPreviousValue = _previousGizmoTransform,
                LcObjectInitValues = _initPivotTransform,
            };

            try
            {
                _gizmoProcessor.ProcessGizmoOut(_manipulationType, manipulationArgs);
                // The previous value advances only after a successful process, so after a logged
                // error the next delta is taken from the last applied position.
                _previousGizmoTransform = new Transforms(args.Position, args.Orientation, args.Scale);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                SubscriptionEvent();
            }
        }
        private void ApplicationSettingsChanged(object sender, EventArgs e)
        {
            SetGizmoStep();
        }
        private void SetGizmoStep()
        {
            if(_applicationSettings != null && _pivotPointComponent != null)
            {
                // The rotate step is converted with LCMath.ToRadians, and a disabled step is sent
                // as 0. For example, with TranslateStepEnabled false, TranslateStep is 0 whatever
                // value TranslateStep holds.
                _pivotPointComponent.RotateStep = _applicationSettings.RotateStepEnabled.Value ? LCMath.ToRadians(_applicationSettings.RotateStep.Value) : 0;
                _pivotPointComponent.TranslateStep = _applicationSettings.TranslateStepEnabled.Value ? _applicationSettings.TranslateStep.Value : 0;
            }
        }
        private void Selection_Changed(object sender, EventArgs e)
        {
            // A hidden gizmo ignores selection changes; it is shown again through room-state or
            // mouse events.
            if (!IsVisible)
                return;

            Update();
        }
        private void Update()
        {
            Hide();

            // Hides in these modes, and also while no pivot is selected, so only in pivot mode
            // does a selection change reshow the handle.
            if (_selection.Type == SelectionType.None 
                || _manipulationType == ManipulationTypes.None
                || _manipulationType == ManipulationTypes.PointEdit
                || _manipulationType == ManipulationTypes.Direction
                || !_isPivotSelected)
                return;

            Show();
        }
        private void Selection_TransformBoxChanged(object sender, TransformsEventArgs e)
        {
            if (!IsVisible)
                return;

            // An identity transform is ignored. Otherwise only the gizmo placement and previous
            // value are refreshed; the initial pivot snapshot and _initGizmoTransform are kept.
            if (!e.Transforms.Equals(Transforms.Identity()))
            {
                var parameters = _manipulationParams.GetParameters(_manipulationType, _selection.TransformationObjects.FirstOrDefault());
                _previousGizmoTransform = parameters.Transform;
                _pivotPointComponent.SetParameters(parameters);
            }            
        }
        private void SubscriptionEvent()
        {
            // The flag makes attaching idempotent, so each handler is attached at most once
            // however often this is called.
            if (_isSubscription)
                return;
            _applicationSettings.SettingChanged += ApplicationSettingsChanged;
            _selection.Changed += Selection_Changed;
            _selection.TransformBoxChanged += Selection_TransformBoxChanged;
            _isSubscription = !_isSubscription;
        }
        private void UnSubscriptionEvent()
        {
            // Detaching without a prior attach is skipped for the same reason.
            if (!_isSubscription)
                return;
            _applicationSettings.SettingChanged -= ApplicationSettingsChanged;
            _selection.Changed -= Selection_Changed;
            _selection.TransformBoxChanged -= Selection_TransformBoxChanged;
            _isSubscription = !_isSubscription;
        }
        public override void OnControlsEvent(InputEvent ie)
        {
            if (ie.Type == InputEventType.Cancel)
            {
                // Cancel clears the selection and turns off pivot selection in the current room's
                // state.
                _selection.Clear();
                _roomManager.CurrentRoom.RoomState.IsPivotSelected = false;
            }
        }

        /// <summary>
        /// True while the three settings and selection handlers are attached.
        /// </summary>
        private bool _isSubscription = false;
    }
}
