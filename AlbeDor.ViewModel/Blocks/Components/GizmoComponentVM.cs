/*
 * Drives the transform gizmo for the current selection. OnRoomStateChanged stores the manipulation
 * type and shows the gizmo when the selection allows it. Show snapshots the gizmo transform and
 * each transformation object's pivot and selection transforms. Every gizmo drag event sends those
 * starting values, with the current and previous gizmo transforms, to IGizmoProcessor. Left mouse
 * down starts a transformation and opens a history container, and mouse up closes it, so commands
 * issued during one drag share a container. Selection, settings and cursor events are unsubscribed
 * while a change is processed and resubscribed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using NLog;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Engine3D.VCL.GizmoController;
using AlbeDor.Global;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.Mathematics;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Blocks.Components
{
    public class GizmoComponentVM : BaseComponentVM
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly GizmoParametersPreparer _manipulationParams;
        /// <summary>
        /// Set by OnRoomStateChanged; Show may switch it between ClusterRadius and ClusterDimension
        /// to match the selected cluster's class.
        /// </summary>
        private ManipulationTypes _manipulationType;
        
        private bool _isPivotSelected;

        /// <summary>
        /// Gizmo transform after the last processed change; together with _initGizmoTransform the
        /// processor can measure movement both since the previous event and since the drag began.
        /// </summary>
        private Transforms _previousGizmoTransform;
        private Transforms _initGizmoTransform;
        /// <summary>
        /// Pivot transforms keyed by object Id, captured in Show or Selection_TransformBoxChanged;
        /// null until one of them runs.
        /// </summary>
        private Dictionary<int, Transforms> _lcObjectInitTransform;
        private Dictionary<int, Transforms> _lcObjectInitCenterTransform;
        private readonly ISelection _selection;
        private readonly SceneManager _logicalTree;
        private readonly IGizmoProcessor _gizmoProcessor;
        private readonly ISettingsService _settingsService;
        private readonly ILayerManager _layerManager;
        private readonly Gizmo _gizmo;
        private readonly CopyPasteByGizmoService _copyPasteByGizmoService;

        private readonly ApplicationSettings _applicationSettings;
        private Pivot _selectionPivot;
        /// <summary>
        /// Object the parameter preparer anchors the gizmo to: the first transformation object
        /// after a selection change, or a selected object found under the cursor.
        /// </summary>
        private LCSceneObject _sceneObjectUnderGizmo;
        /// <summary>
        /// Key state from the previous mouse event, used to detect the moment buttons and Shift are
        /// released.
        /// </summary>
        private KeyHold _lastKeyHold;
        /// <summary>
        /// Tracks whether the four handlers are attached, so subscribe and unsubscribe never attach
        /// or detach twice.
        /// </summary>
        private bool _isSubscription;
        /// <summary>
        /// True once the current drag has made copies; mouse up then finishes the paste.
        /// </summary>
        private bool _objectCopied;
        
        public bool IsObjectPicked
        {
            get => _gizmo.IsObjectPicked;
            set => _gizmo.IsObjectPicked = value;
        }

        public GizmoComponentVM(ISelection selection, ILayerManager layerManager, SceneManager logicalTree,
            IRoomManager roomManager, IGizmoProcessor gizmoProcessor,
            ISettingsService settingsService, IInteractionService interactionService)
        {
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
            _gizmoProcessor = gizmoProcessor ?? throw new ArgumentNullException(nameof(gizmoProcessor));
            _layerManager = layerManager ?? throw new ArgumentNullException(nameof(layerManager));

            _manipulationParams = new GizmoParametersPreparer(_selection, roomManager);
            _copyPasteByGizmoService = new CopyPasteByGizmoService(_selection, _layerManager, _logicalTree,
                interactionService, roomManager, gizmoProcessor, _manipulationParams);

            _applicationSettings = _settingsService.GetSettings(SettingsType.Application) as ApplicationSettings;
            _gizmo = new Gizmo { Type = ManipulationTypes.None};
            _component = _gizmo;
            _logicalTree.Engine.RegisterVcl(_component);

            _gizmo.GizmoChanged += GizmoChanged;
            _gizmo.GizmoLeftMouseDown += OnGizmoLeftMouseDown;
            _gizmo.GizmoLeftMouseUp += OnGizmoLeftMouseUp;
            _gizmo.AnglesGizmoChanged += Gizmo_AnglesGizmoChanged;


            _previousGizmoTransform = Transforms.Identity();
            IsRoomStateNeeded = true;
            IsMouseNeeded = true;
            SubscriptionEvent();
        }

        public override void OnMouseEvent(InputEventsArgs me)
        {
            if (!IsVisible) return;
            // Every event except a left-button event passing this hold test resubscribes;
            // SubscriptionEvent does nothing when already subscribed.
            if (!(me.Type == InputEventType.LeftButton && (me.KeyHold == KeyHold.LeftButton || me.KeyHold.HasFlag(KeyHold.None)))) SubscriptionEvent();
            // Once all keys are released after the left button or Shift was held, the gizmo is
            // shown again so its snapshot matches the new object positions.
            if (me.KeyHold == KeyHold.None)
                if (_lastKeyHold.HasFlag(KeyHold.LeftButton) || _lastKeyHold.HasFlag(KeyHold.Shift)) Show();
            _lastKeyHold = me.KeyHold;
        }

        public bool IsObjectPickedById(int id)
        {
            return _lcObjectInitTransform.ContainsKey(id);
        }

        public override void Show()
        {
            // For cluster manipulation the actual cluster class decides between radius and
            // dimension handles; without exactly one selected cluster the gizmo is not shown.
            if (_manipulationType is ManipulationTypes.ClusterDimension or ManipulationTypes.ClusterRadius)
            {
                var cluster = _selection.GetSingleObject<LCBaseCluster>();
                if (cluster == null) return;
                _manipulationType = cluster is LCRadialCluster ? ManipulationTypes.ClusterRadius : ManipulationTypes.ClusterDimension;
                if (_gizmo.Type != _manipulationType)
                {
                    Hide();
                    _gizmo.Type = _manipulationType;
                }
            }

            GizmoArgs args;
            // Any failure while preparing parameters hides the gizmo instead of propagating.
            try
            {
                args = _manipulationParams.GetParameters(_manipulationType, _sceneObjectUnderGizmo);
            }
            catch (Exception)
            {
                Hide();
                return;
            }

            _selectionPivot = new Pivot { Position = _selection.GetCenter() };
            _lcObjectInitCenterTransform = new Dictionary<int, Transforms>();
            _lcObjectInitTransform = new Dictionary<int, Transforms>();
            // Dictionary.Add throws if two transformation objects share an Id.
            foreach (var part in _selection.TransformationObjects)
            {
                var transform = part.PivotPoint.GetTransforms();
                _lcObjectInitTransform.Add(part.Id, transform);
                _lcObjectInitCenterTransform.Add(part.Id, part.GetSelectionTransforms());
            }

            // Previous and initial start equal, so the first change is measured from the position
            // the gizmo was shown at.
            _previousGizmoTransform = args.Transform;
            _initGizmoTransform = args.Transform;
            _gizmo.SetParameters(args);
            SetGizmoStep();
            base.Show();
        }

        private void ApplicationSettingsChanged(object sender, EventArgs e)
        {
            SetGizmoStep();
        }

        private void SetGizmoStep()
        {
            if (_applicationSettings != null && _gizmo != null)
            {
                // A disabled step gives 0; the rotate step is converted to radians, so a setting
                // of 15 becomes about 0.2618.
                _gizmo.RotateStep = _applicationSettings.RotateStepEnabled.Value
                    ? LCMath.ToRadians(_applicationSettings.RotateStep.Value)
                    : 0f;
                _gizmo.TranslateStep = _applicationSettings.TranslateStepEnabled.Value
                    ? _applicationSettings.TranslateStep.Value
                    : 0f;
            }
        }

        public override void OnRoomStateChanged(ManipulationTypes mtp, bool isPivotSelected)
        {
            // The gizmo is always hidden first and shown again only if the selection and type
            // allow it.
            Hide();
            _manipulationType = mtp;
            _isPivotSelected = isPivotSelected;
            if (_selection.Type != SelectionType.None && mtp is not (ManipulationTypes.None or ManipulationTypes.GabledRoof or ManipulationTypes.Text or ManipulationTypes.Floor) && !isPivotSelected)
            {
                // Translate is not shown while any lamp is in the selection; other types are shown
                // regardless of lamps.
                if (_manipulationType != ManipulationTypes.Translate ||
                    !_selection.Lamps.Any())
                {
                    _gizmo.Type = mtp;
                    Show();
                }
            }
        }

        private void Gizmo_AnglesGizmoChanged(object sender, AngleGizmoChangedEventArgs args)
        {
            // Angle changes carry only start and sweep angles, not the transform snapshot.
            _logicalTree.StartTransformation();
            var manipulationArgs = new ManipulationArgs()
            {
                StartAngle = args.StartAngle,
                SweepAngle = args.SweepAngle
            };
            _gizmoProcessor.ProcessGizmoOut(_manipulationType, manipulationArgs);
        }

        private void GizmoChanged(object sender, GizmoChangedEventArgs args)
        {
            OnGizmoChanged(args);
        }

        private void OnGizmoChanged(GizmoChangedEventArgs args)
        {
            // Stops selection and transform-box handlers, which rebuild the snapshot, from firing
            // while the processor moves objects; finally always resubscribes.
            UnSubscriptionEvent();
            var manipulationArgs = new ManipulationArgs()
            {
                InitGizmoValue = _initGizmoTransform,
                GizmoNewValue = new Transforms(args.Position, args.Orientation, args.Scale),
                GizmoPreviousValue = _previousGizmoTransform,
                LcObjectInitValues = _lcObjectInitTransform,
                LcObjectInitCenter = _lcObjectInitCenterTransform,
                SelectionPivot = _selectionPivot,
            };

            try
            {
                if (args.IsCopyPasteObject)
                {
                    StartCopyPasteSelectedObjects(manipulationArgs);
                }
                else
                {
                    _gizmoProcessor.ProcessGizmoOut(_manipulationType, manipulationArgs);
                    // Previous value advances only after the processor succeeded on the normal
                    // path.
                    _previousGizmoTransform = new Transforms(args.Position, args.Orientation, args.Scale);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed so the drag can continue.
                _logger.Error(e);
            }
            finally
            {
                SubscriptionEvent();
            }
        }

        private void OnGizmoLeftMouseDown()
        {
            _objectCopied = false;
            _logicalTree.StartTransformation();
            HistoryCommandBuilder.Current.OpenContainer();
        }

        void OnGizmoLeftMouseUp()
        {
            if (_objectCopied) _copyPasteByGizmoService.EndCopyPasteSelectedObjects(_manipulationType);
            HistoryCommandBuilder.Current.CloseContainer();
        }

        private void StartCopyPasteSelectedObjects(ManipulationArgs newArgs)
        {
            // Passed by ref so the service can replace the object under the gizmo with its copy.
            var objs = _copyPasteByGizmoService.StartCopyPasteSelectedObjects(ref _sceneObjectUnderGizmo, _manipulationType);

            // Initial values are replaced with the copies' global pivot transforms, and the gizmo
            // origin is reset to its current position, so the copies start at zero offset.
            newArgs.LcObjectInitValues.Clear();

            foreach (var sceneObj in objs)
                newArgs.LcObjectInitValues.Add(sceneObj.Id, sceneObj.GetPivotGlobalTransforms());

            _initGizmoTransform = newArgs.GizmoNewValue;
            _previousGizmoTransform = _initGizmoTransform;

            _lcObjectInitTransform = newArgs.LcObjectInitValues;
            _lcObjectInitCenterTransform = newArgs.LcObjectInitCenter;

            newArgs.GizmoNewValue = _initGizmoTransform;
            newArgs.InitGizmoValue = _initGizmoTransform;
            newArgs.GizmoPreviousValue = _initGizmoTransform;

            // Update may call Show, which rebuilds the snapshot from the now current selection.
            Update();
            _objectCopied = true;
        }

        private void Selection_TransformBoxChanged(object sender, TransformsEventArgs e)
        {
            if (!IsVisible) return;
            // An identity transform is ignored; otherwise the snapshot is rebuilt without
            // re-showing, and here a preparer exception propagates.
            if (e.Transforms.Equals(Transforms.Identity())) return;
            _selectionPivot = new Pivot { Position = _selection.GetCenter() };

            var args = _manipulationParams.GetParameters(_manipulationType, _sceneObjectUnderGizmo);

            _previousGizmoTransform = args.Transform;
            _initGizmoTransform = _previousGizmoTransform;

            _lcObjectInitCenterTransform = new Dictionary<int, Transforms>();
            _lcObjectInitTransform = new Dictionary<int, Transforms>();
            foreach (var part in _selection.TransformationObjects)
            {
                _lcObjectInitTransform.Add(part.Id, part.PivotPoint.GetTransforms());
                _lcObjectInitCenterTransform.Add(part.Id, part.GetSelectionTransforms());
            }
            _gizmo.SetParameters(args);
        }

        private void Selection_Changed(object sender, EventArgs e)
        {
            // Null when the selection has no transformation objects.
            _sceneObjectUnderGizmo = _selection.TransformationObjects.FirstOrDefault();
            if (IsVisible)
            {
                Update();
            }
        }

        private void Update()
        {
            // Same test as OnRoomStateChanged, except that lamps in the selection do not block
            // Translate here.
            if (_selection.Type != SelectionType.None && !_isPivotSelected && _manipulationType is not (ManipulationTypes.None or ManipulationTypes.GabledRoof or ManipulationTypes.Text or ManipulationTypes.Floor))
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        private void SubscriptionEvent()
        {
            if (_isSubscription) return;
            _applicationSettings.SettingChanged += ApplicationSettingsChanged;
            _selection.Changed += Selection_Changed;
            _selection.TransformBoxChanged += Selection_TransformBoxChanged;
            _logicalTree.LastInstanceUnderCursorChanged += LastInstanceUnderCursorChanged;

            _isSubscription = !_isSubscription;
        }

        private void LastInstanceUnderCursorChanged(LCSceneObject obj)
        {
            if (!IsVisible) return;

            // Reads the scene manager's property, not the handler argument; objects not associated
            // with the selection leave the anchor unchanged.
            var containAttach = _selection.FindAssociatedSceneObjectInSelection(_logicalTree.LastInstanceUnderCursor);
            if (containAttach == null)
            {
                return;
            }
            _sceneObjectUnderGizmo = containAttach;
            Update();
        }

        private void UnSubscriptionEvent()
        {
            if (!_isSubscription) return;
            _applicationSettings.SettingChanged -= ApplicationSettingsChanged;
            _selection.Changed -= Selection_Changed;
            _selection.TransformBoxChanged -= Selection_TransformBoxChanged;
            _logicalTree.LastInstanceUnderCursorChanged -= LastInstanceUnderCursorChanged;

            _isSubscription = !_isSubscription;
        }
    }
}
