/*
 * Drives a two-step placement of a scene object: first an AttachComponentVM attaches it to a
 * surface, then a RotateAttachedObjComponentVM rotates it. Only one of the two children is visible
 * at a time, and _component points at the visible child's control. Show picks the object (the
 * logical tree's ObjectToAdd when adding, its AttachObject otherwise) and enters the attach step;
 * the attach child's SceneObjectAttached event moves on to rotating, and a left press on the same
 * object while rotating goes back to attaching. Key input, manipulation-type changes and some
 * selection changes cancel: a new object is removed, an existing one is undone through room
 * history, and the component hides.
 */
using System;
using System.Linq;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Commands;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Input;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.ViewModel.Blocks.Components
{
    public class AddAttachRotateObjComponentVM : BaseComponentVM
    {
        private readonly SceneManager _logicalTree;
        private readonly ISelection _selection;
        private readonly IRoomManager _roomManager;
        private readonly ISettingsService _settingsService;
        private readonly AttachComponentVM _attachComponentVM;
        private readonly RotateAttachedObjComponentVM _rotateAttachedObjComponentVM;
        private readonly ApplicationSettings _applicationSettings;

        /// <summary>
        /// Object being placed; Show sets it, Hide clears it, and mouse events are ignored while it
        /// is null.
        /// </summary>
        private LCSceneObject _currentSceneObject;
        private enum States
        {
            AttachToSurface,
            Rotate
        }
        private States _currentState;
        /// <summary>
        /// Read by CancelOperation: true removes the object from the scene, false undoes the last
        /// history step instead. The repeat-attach branch of OnMouseEvent writes this field
        /// directly, which moves a later cancel onto the undo path.
        /// </summary>
        private bool _isAddObjectState;

        /// <summary>
        /// Read-only inside this class; the setter also hands the flag to the attach child, so both
        /// agree before Show runs.
        /// </summary>
        public bool IsAddObjectState
        {
            private get => _isAddObjectState;
            set
            {
                _isAddObjectState = value;
                _attachComponentVM.IsAddObjectState = _isAddObjectState;
            }
        }

        /// <summary>
        /// Each switch hides the other child before showing the new one and repoints _component at
        /// the visible child's VclComponent. Entering AttachToSurface also hands the add flag and
        /// the current object to the attach child again, which is how the repeat-attach path passes
        /// on its cleared flag.
        /// </summary>
        private States CurrentState
        {
            get => _currentState;
            set
            {
                _currentState = value;
                switch (_currentState)
                {
                    case States.AttachToSurface:
                        _rotateAttachedObjComponentVM.IsVisible = false;
                        _attachComponentVM.IsAddObjectState = IsAddObjectState;
                        _attachComponentVM.CurrentSceneObject = _currentSceneObject;
                        _component = _attachComponentVM.VclComponent;
                        _attachComponentVM.IsVisible = true;
                        break;
                    case States.Rotate:
                        _attachComponentVM.IsVisible = false;
                        _component = _rotateAttachedObjComponentVM.VclComponent;
                        _rotateAttachedObjComponentVM.IsVisible = true;
                        break;
                }
            }
        }

        public AddAttachRotateObjComponentVM(SceneManager logicalTree, IProjectManager projectManager, IGizmoProcessor gizmoProcessor, ISelection selection,
            ISettingsService settingsService, IRoomManager roomManager)
        {
            _logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));
            _roomManager.CurrentRoom.RoomState.ManipTypeSelLevelChanged += RoomStateManipTypeSelLevelChanged;

            // The cast throws InvalidCastException if the Application settings are not an
            // ApplicationSettings; its SettingChanged event re-applies the rotate step.
            _applicationSettings = (ApplicationSettings)_settingsService.GetSettings(SettingsType.Application);
            _applicationSettings.SettingChanged += ApplicationSettingsChanged;

            _selection.Changed += SelectionChanged;

            _attachComponentVM = new AttachComponentVM(_logicalTree, _selection, projectManager);
            _attachComponentVM.SceneObjectAttached += AttachComponentVM_SceneObjectAttached;

            _rotateAttachedObjComponentVM = new RotateAttachedObjComponentVM(_logicalTree, gizmoProcessor, _selection, _roomManager);
            _roomManager.CurrentRoom.RoomState.ManipTypeSelLevelChanged += RoomStateManipulationTypeSelLevelChanged;

            IsMouseNeeded = true;
            IsRoomStateNeeded = true;
            IsControlsNeeded = true;
        }

        public override void Show()
        {
            // Adding and re-attaching read different slots of the logical tree, so
            // IsAddObjectState must be set before Show.
            _currentSceneObject = IsAddObjectState
                ? _logicalTree.ObjectToAdd
                : _logicalTree.AttachObject;

            CurrentState = States.AttachToSurface;
            SetGizmoStep();
            // Selecting just the placed object matters in add mode: SelectionChanged returns early
            // when the first transformation object is this object, so the update does not cancel.
            _selection?.Update(new[] { _currentSceneObject });
            base.Show();
        }

        public override void OnControlsEvent(InputEvent ie)
        {
            if(!IsVisible) return;

            base.OnControlsEvent(ie);

            // Any key event, after the base class handles it, cancels the whole placement.
            if (ie.Type == InputEventType.Key)
            {
                CancelOperation();
            }
        }

        public override void OnMouseEvent(InputEventsArgs me)
        {
            if(!IsVisible) return;

            if (_currentSceneObject == null) return;

            // In the attach step a left press is swallowed and the release starts a transformation
            // on the logical tree; in the rotate step the press falls through to the checks below.
            // Other buttons skip both branches and do nothing.
            if (me.Type == InputEventType.LeftButton)
            {
                if (me.Down)
                {
                    if(CurrentState == States.AttachToSurface) return;
                }
                else if (CurrentState == States.AttachToSurface)
                {
                    _logicalTree.StartTransformation();
                }
            }

            // Reached only in the rotate step, because a left press during AttachToSurface has
            // already returned.
            if (me.Down && me.Type == InputEventType.LeftButton)
            {
                // A press on anything other than the placed object, or one of its instances when
                // it is a cluster, leaves the rotate step as it is.
                if (_currentSceneObject != _logicalTree.LastInstanceUnderCursor)
                {
                    //Currently grouping is allowed so make sure _logicalTree.LastInstanceUnderCursor 
                    //exists in _currentSceneObject in case _currentSceneObject is a group.
                    var lastObjUnderCursorExistsInCurrObject = _currentSceneObject is LCBaseCluster currClusterObject
                                                               && currClusterObject.GetInstances()
                                                                   .Contains(_logicalTree.LastInstanceUnderCursor);
                    if (!lastObjUnderCursorExistsInCurrObject)
                    {
                        if (CurrentState != States.Rotate)
                        {
                            CancelOperation();
                        }
                        return;
                    }
                }

                //repeat attach
                _isAddObjectState = false;
                CurrentState = States.AttachToSurface;
                return;
            }
            else if (!me.Down && me.Type == InputEventType.LeftButton)
            {
                // Releasing the button while rotating refreshes the gizmo from the object's
                // current pivot transform.
                if (CurrentState == States.Rotate)//confirm operation
                {
                    _rotateAttachedObjComponentVM.UpdateGizmoParams(_currentSceneObject.GetPivotGlobalTransforms(), _currentSceneObject);
                }
            }
        }

        public override void Hide()
        {
            // Repeated calls return here, such as the Hide that follows CancelOperation in
            // SelectionChanged.
            if (IsVisible == false)
            {
                return;
            }

            _currentSceneObject = null;
            // Both slots are cleared, so a later Show without setting them again gets a null
            // object and mouse input then does nothing.
            _logicalTree.ObjectToAdd = null;
            _logicalTree.AttachObject = null;

            _attachComponentVM.IsVisible = false;
            _rotateAttachedObjComponentVM.IsVisible = false;

            base.Hide();
        }

        private void ApplicationSettingsChanged(object sender, EventArgs e)
        {
            SetGizmoStep();
        }

        private void AttachComponentVM_SceneObjectAttached(Transforms transform)
        {
            // The gizmo is placed at the transform reported by the attach step before switching,
            // so the rotate child opens at the attach point.
            _rotateAttachedObjComponentVM.UpdateGizmoParams(transform, _currentSceneObject);
            CurrentState = States.Rotate;
        }

        private void SelectionChanged(object sender, EventArgs e)
        {
            if (!IsVisible) return;
            if (IsAddObjectState)
            {
                // Add mode: selecting the placed object is ignored. Any other selection cancels
                // when an ObjectToAdd is pending, removing that object; otherwise the component
                // just hides.
                if (_selection.TransformationObjects.FirstOrDefault() == _currentSceneObject) return;
                if (_logicalTree.ObjectToAdd != null)
                {
                    CancelOperation();
                }
            }
            else
            {
                // Attach mode: during the attach step only the rotate child hides and the
                // component stays open; during the rotate step the whole component hides without
                // undoing.
                if (CurrentState != States.Rotate) //Only in State Attach to surface
                {
                    _rotateAttachedObjComponentVM.IsVisible = false;
                    return;
                }
            }

            Hide();
        }

        private void RoomStateManipTypeSelLevelChanged(object sender, RoomStateChangedEventArgs e)
        {
            // Only a change of manipulation type cancels; other room-state changes are ignored.
            if (e.ManipulationTypeChanged)
            {
                CancelOperation();
            }
        }

        private void SetGizmoStep()
        {
            if (_applicationSettings != null)
            {
                // The step is converted to radians, or 0 when stepping is off; for example a step
                // of 90 gives about 1.5708. The null-conditional covers a settings change that
                // arrives before the constructor creates the rotate child.
                _rotateAttachedObjComponentVM?.UpdateGizmoRotateStep(_applicationSettings.RotateStepEnabled.Value ? _applicationSettings.RotateStep.Value.ToRadians() : 0);
            }
        }

        private void CancelOperation()
        {
            // With no object there is nothing to roll back, so only Hide runs.
            if (_currentSceneObject != null)
            {
                if (IsAddObjectState)
                {
                    if (_logicalTree.ObjectToAdd != null)
                    {
                        _logicalTree.RemoveObjects(new[] { _currentSceneObject });
                        _selection.Update(new LCObject[] { });
                    }
                }
                else
                {
                    _logicalTree.AttachObject = null;
                    _roomManager.CurrentRoom.History.Undo();
                }

                // Closes the current history container after either rollback path.
                HistoryCommandBuilder.Current.CloseContainer();
            }

            Hide();
        }

        private void RoomStateManipulationTypeSelLevelChanged(object sender, RoomStateChangedEventArgs e)
        {
            if (e.ManipulationTypeChanged)
            {
                CancelOperation();
            }
        }
    }  
}
