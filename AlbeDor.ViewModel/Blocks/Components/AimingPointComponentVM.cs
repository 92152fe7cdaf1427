/*
 * Turns the selected lamps so they face a point that the user drags with a gizmo. Show records
 * each transformation object's pivot and selection transforms and places the gizmo. For a
 * standalone scene object the gizmo goes at its pivot; otherwise it goes at the first lamp's
 * global position. Each gizmo change packs those records into ManipulationArgs, but only the new
 * gizmo position decides each lamp's orientation, and all lamps are written as one history
 * command. The gizmo's state events wrap a drag in StartTransformation/OpenContainer and
 * EndTransformation/CloseContainer, which Hide and the key cancel depend on.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Engine3D.VCL.GizmoController;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.Mathematics;
using AlbeDor.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace AlbeDor.ViewModel.Blocks.Components
{
    public class AimingPointComponentVM : BaseComponentVM
    {
        #region Fields

        private readonly ISelection _selection;
        private readonly SceneManager _sceneManager;
        private readonly AimingPointVclComponent _gizmo;
        private readonly IProjectManager _projectManager;
        private readonly IRoomManager _roomManager;

        /// <summary>
        /// Comes from the room state. When true, a standalone scene object selection hides the
        /// component in Selection_Changed instead of showing it.
        /// </summary>
        private bool _isPivotSelected;

        /// <summary>
        /// The last gizmo transform that was applied, passed on as GizmoPreviousValue. Show and
        /// transform box changes reset it to the gizmo's start.
        /// </summary>
        private Transforms _previousGizmoTransform;
        private Transforms _initGizmoTransform;
        /// <summary>
        /// Both maps are keyed by object Id and rebuilt in Show and Selection_TransformBoxChanged.
        /// Dictionary.Add throws if TransformationObjects repeats an Id.
        /// </summary>
        private Dictionary<int, Transforms> _lcObjectInitTransform;
        private Dictionary<int, Transforms> _lcObjectInitCenterTransform;

        /// <summary>
        /// True while the two selection handlers are attached, so repeated subscribe or unsubscribe
        /// calls never attach or detach twice.
        /// </summary>
        private bool _isSubscription;

        #endregion Fields

        #region Constructors

        public AimingPointComponentVM(ISelection selection,
                                        SceneManager sceneManager,
                                        IProjectManager projectManager,
                                        IRoomManager roomManager)
        {
            _projectManager = projectManager ?? throw new ArgumentNullException(nameof(projectManager));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _sceneManager = sceneManager ?? throw new ArgumentNullException(nameof(_sceneManager));
            _roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));

            _gizmo = new AimingPointVclComponent();
            // Stores the gizmo in the inherited _component field, so base Show/Hide act on this
            // gizmo.
            _component = _gizmo;
            _sceneManager.Engine.RegisterVcl(_component);
            _gizmo.GizmoChanged += GizmoChanged;
            _gizmo.AimingPointGizmoStateChanged += Gizmo_AimingPointGizmoStateChanged;
            _gizmo.AttachAimingPointChanged += Gizmo_AttachAimingPointChanged;

            _previousGizmoTransform = Transforms.Identity();

            IsRoomStateNeeded = true;
            IsMouseNeeded = true;
            IsControlsNeeded = true;

            // Subscribes at once; each handler returns early while the component is not visible.
            SubscriptionEvent();
        }

        #endregion Constructors

        #region Properties

        public bool IsObjectPicked
        {
            get { return _gizmo.IsObjectPicked; }
            set { _gizmo.IsObjectPicked = value; }
        }

        #endregion Properties

        #region Methods

        #region Overridden Methods

        public override void OnMouseEvent(InputEventsArgs me)
        {
            if (!IsVisible) return;

            if (me.Type != InputEventType.MouseMove
                || (me.KeyHold != (KeyHold.Ctrl | KeyHold.Alt) && !me.KeyHold.HasFlag(KeyHold.None)))
            {

                // Puts back the selection handlers in case a gizmo change left them detached. A
                // button or key event always reaches this call, and it does nothing when they are
                // already attached.
                SubscriptionEvent();
            }
        }

        public override void OnControlsEvent(InputEvent ie)
        {
            if (!IsVisible) return;

            base.OnControlsEvent(ie);

            // A key release during a drag counts as a cancel. It closes the open history container
            // and undoes it, which rolls back every orientation set during the drag. With no drag
            // (gizmo Idle) no container is open, so the release is ignored.
            if (ie.Type == InputEventType.Key && _gizmo.CurrentState == AimingPointGizmo.States.Changing)
            {
                CancelOperation();
            }
        }

        public override void Show()
        {
            var gizmoParameters = GetGizmoParameters();
            if (gizmoParameters == null)
                return;

            // movement transaction
            _lcObjectInitCenterTransform = new Dictionary<int, Transforms>();
            _lcObjectInitTransform = new Dictionary<int, Transforms>();
            // Records each object's pivot transform and selection transform before any change, as
            // the baseline for the manipulation.
            foreach (var item in _selection.TransformationObjects)
            {
                var transforms = item.PivotPoint.GetTransforms();
                _lcObjectInitTransform.Add(item.Id, transforms);
                _lcObjectInitCenterTransform.Add(item.Id, item.GetSelectionTransforms());
            }

            // Previous and initial both start at the gizmo's opening transform, so the first
            // change compares against the same baseline.
            _previousGizmoTransform = gizmoParameters.Transform;
            _initGizmoTransform = gizmoParameters.Transform;
            base.Show();
            _gizmo.SetParameters(gizmoParameters);
        }

        public override void Hide()
        {
            // Ends a drag left open, so hiding (switching tool, clearing the selection, a cancel)
            // closes its history container and transformation, and the next Show opens new ones.
            _gizmo.CurrentState = AimingPointGizmo.States.Idle;
            base.Hide();
        }

        public override void OnRoomStateChanged(ManipulationTypes mtp, bool isPivotSelected)
        {
            // Hiding first sets the gizmo to Idle, so a drag left open is closed before the new
            // manipulation type is applied.
            Hide();

            _isPivotSelected = isPivotSelected;

            // The component shows again only for the AimingPoint manipulation with something
            // selected; any other type leaves it hidden.
            if (mtp == ManipulationTypes.AimingPoint && _selection.Type != SelectionType.None)
            {
                Show();
            }
        }

        #endregion Overridden Methods

        private GizmoArgs GetGizmoParameters()
        {
            // A standalone scene object takes priority and uses its pivot position and
            // orientation.
            if (_selection.Type == SelectionType.StandaloneSceneObject)
            {
                LCSceneObject item = _selection.GetSingleObject<LCSceneObject>();
                return new GizmoArgs(item.PositionWithPivot, item.OrientationWithPivot, false, false);
            }

            LCLamp laidObject = _selection.Lamps.FirstOrDefault();
            if (laidObject != null)
            {
                var position = laidObject.GetGlobalTransforms().Position;
                // A lamp selection gets an axis-aligned gizmo at the first lamp's global position.
                // When there is no object and no lamp, null makes callers skip.
                var orientation = Quaternion.Identity;
                return new GizmoArgs(position, orientation, false, false);
            }

            return null;
        }

        private void Gizmo_AimingPointGizmoStateChanged()
        {
            // Entering Changing opens a transformation and a history container; any other state
            // closes both. Every orientation write during a drag therefore lands in one container.
            if (_gizmo.CurrentState == AimingPointGizmo.States.Changing)
            {
                _sceneManager.StartTransformation();
                HistoryCommandBuilder.Current.OpenContainer();
            }
            else
            {
                _sceneManager.EndTransformation();
                HistoryCommandBuilder.Current.CloseContainer();
            }
        }

        private void Gizmo_AttachAimingPointChanged(Vector2 mousePos)
        {
            // Asks the engine for the surface transform under the mouse, passing the selected
            // objects' Ids as the engine's ignore list. Returns early when nothing is hit.
            var transforms = GetAttachTransforms(_selection.TransformationObjects.ToArray(), mousePos);
            if (transforms == null)
                return;

            // Applies the hit point as if the gizmo had been dragged there, then moves the gizmo
            // to match.
            GizmoChanged(this, new GizmoChangedEventArgs(transforms.Position, transforms.Orientation, transforms.Scale, false));
            _gizmo.Transform = transforms;
        }

        private Transforms GetAttachTransforms(LCSceneObject[] obj, Vector2 mousePos)
        {
            return _sceneManager.Engine.GetAttachTransform(mousePos, _projectManager.SceneWidth, _projectManager.SceneLength, new List<int>(obj.Select(x => x.Id)));
        }

        private void GizmoChanged(object sender, GizmoChangedEventArgs args)
        {
            OnGizmoChanged(args);
        }

        private void OnGizmoChanged(GizmoChangedEventArgs args)
        {
            // Detaches the selection handlers while lamps are reoriented, so selection events
            // raised by those writes cannot rebuild the records mid-drag.
            UnSubscriptionEvent();
            var el = new ManipulationArgs()
            {
                InitGizmoValue = _initGizmoTransform,
                GizmoNewValue = new Transforms(args.Position, args.Orientation, args.Scale),
                GizmoPreviousValue = _previousGizmoTransform,
                LcObjectInitValues = _lcObjectInitTransform,
                LcObjectInitCenter = _lcObjectInitCenterTransform
            };
            try
            {
                // The previous transform advances only if SetAimingPoint succeeds. The finally
                // block puts the handlers back even when it throws.
                SetAimingPoint(el);
                _previousGizmoTransform = new Transforms(args.Position, args.Orientation, args.Scale);
            }
            finally
            {
                SubscriptionEvent();
            }
        }

        private void SetAimingPoint(ManipulationArgs args)
        {
            // Collects one orientation per lamp so the change goes into history as a single
            // command. With no lamps, nothing is recorded.
            Dictionary<LCSceneObject, Quaternion> pairs = new Dictionary<LCSceneObject, Quaternion>();
            foreach (var lamp in _selection.Lamps)
            {
                SetLampOrientationByAimingPoint(lamp, args, pairs);
            }
            if (pairs.Any())
            {
                HistoryCommandBuilder.Current.SetObjectsOrientation(pairs);
            }
        }

        private void SetLampOrientationByAimingPoint(LCLamp lamp,
                                                        ManipulationArgs args,
                                                        Dictionary<LCSceneObject, Quaternion> pairs)
        {
            Vector3 newDirection;
            Vector3 currentDirection;
            // An unparented lamp compares the gizmo position directly with its own position. A
            // parented lamp first converts the gizmo position into its parent's local space, so
            // both points are in the same frame. Example: lamp at (0,3,0) and gizmo at (2,0,0)
            // give newDirection (2,-3,0).
            if (lamp.Parent == null)
            {
                newDirection = args.GizmoNewValue.Position - lamp.PositionWithPivot;
                currentDirection = lamp.Luminary.Geometry.PrimaryDirection;
            }
            else
            {
                var transform = lamp.GetParentGlobalTransformation();
                newDirection = TransformHelper.GetLocalPosition(args.GizmoNewValue.Position, transform) - lamp.PositionWithPivot;
                currentDirection = lamp.Luminary.Geometry.PrimaryDirection;
            }

            // The rotation comes from the target direction and the luminary's primary direction.
            // Dictionary.Add throws if the same lamp appears twice.
            var orientation = LCMath.GetRotationBetween(newDirection, currentDirection);
            pairs.Add(lamp, orientation);
        }

        private void Selection_TransformBoxChanged(object sender, TransformsEventArgs e)
        {
            if (!IsVisible) return;

            // Identity transforms are ignored. Any other change re-records the baseline without
            // moving the gizmo.
            if (e.Transforms.Equals(Transforms.Identity()))
                return;

            var gizmoParameters = GetGizmoParameters();
            if (gizmoParameters == null)
                return;

            // movement transaction
            _previousGizmoTransform = gizmoParameters.Transform;
            _initGizmoTransform = _previousGizmoTransform;
            _lcObjectInitCenterTransform = new Dictionary<int, Transforms>();
            _lcObjectInitTransform = new Dictionary<int, Transforms>();
            foreach (var item in _selection.TransformationObjects)
            {
                _lcObjectInitTransform.Add(item.Id, item.PivotPoint.GetTransforms());
                _lcObjectInitCenterTransform.Add(item.Id, item.GetSelectionTransforms());
            }
        }

        private void Selection_Changed(object sender, EventArgs e)
        {
            if (!IsVisible) return;

            // Hides when the selection is empty, or when a standalone object is selected while the
            // pivot is selected. Any other selection re-runs Show, which records a new baseline.
            if (_selection.Type == SelectionType.None || (_isPivotSelected && _selection.Type == SelectionType.StandaloneSceneObject))
            {
                Hide();
                return;
            }
            Show();
        }

        private void SubscriptionEvent()
        {
            if (_isSubscription)
                return;

            _selection.Changed += Selection_Changed;
            _selection.TransformBoxChanged += Selection_TransformBoxChanged;
            // Flipping the flag after attaching keeps it equal to the handlers' real state. The
            // same holds in UnSubscriptionEvent.
            _isSubscription = !_isSubscription;
        }

        private void UnSubscriptionEvent()
        {
            if (!_isSubscription)
                return;

            _selection.Changed -= Selection_Changed;
            _selection.TransformBoxChanged -= Selection_TransformBoxChanged;
            _isSubscription = !_isSubscription;
        }

        private void CancelOperation()
        {
            // The open container is closed before Undo, so one undo rolls back the whole drag.
            // Hide then returns the gizmo to Idle.
            HistoryCommandBuilder.Current.CloseContainer();
            _roomManager.CurrentRoom.History.Undo();
            Hide();
        }

        #endregion Methods
    }
}
