/*
 * Shows, hides and tracks pivot-point markers for the selected scene objects when the edit command
 * runs, depending on PivotManipulation. Each object gets at most one PivotPointComponent, kept in
 * a dictionary keyed by the object's Id, created the first time the object is shown and registered
 * with the 3D engine. The command reads PivotManipulation when it executes, so the toggle bound to
 * that property must set it before the command is invoked. After a marker exists, the object's
 * PositionChanged event keeps the marker's position and orientation equal to the object's pivot
 * point.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.PivotPointEditor;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System.Collections;
using System.Numerics;
using System.Windows;
using System.Windows.Input;

namespace AlbeDor.ViewModel.Blocks
{
    public class PivotPointEditorViewModel : BlockVM
    {       
        private ISelection _selection;
        private IPivotPointEditor _pivotPointEditor;
        private PivotPointComponent _pivotPointComponent;
        private List<PivotPointComponent> _pivotPointComponents;
        /// <summary>
        /// Marker per scene object Id; entries are only added here, never removed, so a marker is
        /// reused when the same object is selected again.
        /// </summary>
        private Dictionary<int, PivotPointComponent> _objectsToPivotComponent;
        private IGizmoProcessor _gizmoProcessor;
        private IRoomManager _roomManager;

        private SceneManager _logicalTree;
        private bool _pivotManipulation;
        private Command _startEditPivotPointCommand;

        public PivotPointEditorViewModel(IPivotPointEditor pivotPointEditor, ISelection selection, IGizmoProcessor gizmoProcessor, IRoomManager roomManager, SceneManager logicalTree)
        {
            _pivotPointEditor = pivotPointEditor ?? throw new ArgumentNullException(nameof(pivotPointEditor));
            _gizmoProcessor = gizmoProcessor ?? throw new ArgumentNullException(nameof(gizmoProcessor));
            _roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
            _pivotPointComponent = new PivotPointComponent();
            _pivotPointComponents = new List<PivotPointComponent>();
            _objectsToPivotComponent = new Dictionary<int, PivotPointComponent>();
            // CanDoShowPivotPoint returns true, so the command is always enabled and the action
            // decides what to do from PivotManipulation alone.
            _startEditPivotPointCommand = new Command(DoShowPivotPoint, CanDoShowPivotPoint);
            _selection.Changed += OnSelectionChanged;
        }

        public bool PivotManipulation
        {
            get
            {
                return _pivotManipulation;
            }
            set
            {
                // Notification fires only on a real change; setting the property does not itself
                // show or hide markers, that happens only when the command runs.
                if (_pivotManipulation != value)
                {
                    _pivotManipulation = value;
                    NotifyPropertyChanged(nameof(PivotManipulation));
                }
            }
        }

        public ICommand StartEditPivotPointCommand
        {
            get
            {
                return _startEditPivotPointCommand;
            }
        }

        private bool CanDoShowPivotPoint(object obj)
        {
            return true;
        }

        private void DoShowPivotPoint()
        {
            // On: every existing marker is hidden first and then one is shown per selected
            // LCSceneObject, so markers of objects that left the selection stay hidden.
            if (PivotManipulation)
            {
                HideAllPivotComponent();
                IEnumerable<LCSceneObject> selected = _selection.Objects.OfType<LCSceneObject>();
                // An empty selection returns here, before the manipulation type is changed, so the
                // room keeps its previous manipulation mode.
                if (!selected.Any())
                {
                    return;
                }
                foreach (LCSceneObject selectedItem in selected)
                {
                    ShowPivotComponent(selectedItem);
                }
                // Switches the current room to AimingPoint manipulation through the history
                // command builder, using the room's mode analyzer and state.
                HistoryCommandBuilder.Current.ChangeManipulationType(ManipulationTypes.AimingPoint, _roomManager.CurrentRoom.ModeAnalyzer, _roomManager.CurrentRoom.RoomState);
            }
            else
            {
                // Off: all markers are hidden, not removed, and manipulation goes back to None.
                foreach (var pivotComponent in _objectsToPivotComponent.Values)
                {
                    pivotComponent.Visible = false;
                }
                HistoryCommandBuilder.Current.ChangeManipulationType(ManipulationTypes.None, _roomManager.CurrentRoom.ModeAnalyzer, _roomManager.CurrentRoom.RoomState);
            }
            
        }

        private void HideAllPivotComponent()
        {
            if (_objectsToPivotComponent.Any())
            {
                foreach (var pivotComponent in _objectsToPivotComponent.Values)
                {
                    pivotComponent.Visible = false;
                }
            }
        }

        /// <summary>
        /// Looks up the object's marker or creates one; PositionChanged is subscribed only on
        /// creation, so the handler is attached once per object Id however often it is shown.
        /// </summary>
        private void ShowPivotComponent(LCSceneObject sceneObject)
        {
            PivotPointComponent pivotComponent;
            if (_objectsToPivotComponent.Keys.Contains(sceneObject.Id))
            {
                pivotComponent = _objectsToPivotComponent[sceneObject.Id];
            }
            else
            {
                pivotComponent = new PivotPointComponent();
                sceneObject.PositionChanged += SceneObject_PositionChanged;
                _objectsToPivotComponent.Add(sceneObject.Id, pivotComponent);
                _objectsToPivotComponent[sceneObject.Id] = pivotComponent;
            }
            // The marker follows the object's pivot point, not the object's own position.
            ShowPivotComponent(sceneObject.PivotPoint.Position, sceneObject.PivotPoint.Orientation, pivotComponent);
        }

        private void SceneObject_PositionChanged(object sender, EventArgs e)
        {
           // The cast throws if the sender is not an LCSceneObject.
           LCSceneObject sceneObject = (LCSceneObject)sender;
            // Hidden markers are updated too, so they are already in place when shown again.
            if (_objectsToPivotComponent.Keys.Contains(sceneObject.Id))
            {
                var pivotComponent = _objectsToPivotComponent[sceneObject.Id];
                pivotComponent.Position = sceneObject.PivotPoint.Position;
                pivotComponent.Orientation = sceneObject.PivotPoint.Orientation;
            }
        }

        private void ShowPivotComponent(Vector3 position,Quaternion orientation, PivotPointComponent pivotComponent)
        {
            // Registration runs on every show, including when an existing marker is reused.
            _logicalTree.Engine.RegisterVcl(pivotComponent);
            pivotComponent.Position = position;
            pivotComponent.Orientation = orientation;
            pivotComponent.Visible = true;
        }

        /// <summary>
        /// Copies the pivot transform onto markers of currently selected objects; selected objects
        /// that never had a marker are skipped.
        /// </summary>
        private void UpdatePivotsTransformation()
        {
            foreach (var selectedItem in _selection.Objects.OfType<LCSceneObject>())
            {
                if (_objectsToPivotComponent.Keys.Contains(selectedItem.Id))
                {
                    var pivotComponent = _objectsToPivotComponent[selectedItem.Id];
                    pivotComponent.Position = selectedItem.PivotPoint.Position;
                    pivotComponent.Orientation = selectedItem.PivotPoint.Orientation;
                }
            }
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Refreshes the markers of the selected objects from their pivot points.
        /// </summary>
        private void LogicalTreeObjectsTransformed(object sender, EventArgs e)
        {
            UpdatePivotsTransformation();
        }

    }
}
