/*
 * Backs the property grid for a multi-object scene selection: it decides which controls the grid
 * shows and sends each edit into the scene. Position and orientation edits become gizmo
 * manipulations handed to the gizmo processor. Lamp settings, material and pivot changes go
 * through HistoryCommandBuilder.Current so they are recorded as history commands. The constructor
 * subscribes to the selection's transform-box event and the current room's reference-system event,
 * and Dispose removes both handlers. The reference system is cached each time the grid is built,
 * and Position and Orientation read and write values against that cached value.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using AlbeDor.CommonEntities;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    using Rooms = AlbeDor.Model.Rooms.Rooms;
    /// <summary>
    /// Model is the list of selected scene objects. The constructor reads model[0], so an empty
    /// list throws there.
    /// </summary>
    public class SelectionVM : PropertyGridBaseVM<List<LCSceneObject>>
    {
        /// <summary>
        /// Supplies the selection center and combined transforms that every position and
        /// orientation read and write depends on.
        /// </summary>
        private readonly ISelection _selection;

        readonly IRoomManager _roomManager;
        readonly IGizmoProcessor _gizmoProcessor;
        /// <summary>
        /// Lamps in the selection together with all lamp descendants of selected objects; every
        /// lamp edit below targets this list.
        /// </summary>
        private readonly List<LCLamp> _lamps;
        private readonly IColorsMap _colorsMap;
        private readonly IInteractionService _interactionService;
        private readonly SceneManager _sceneManager;

        /// <summary>
        /// Refreshed only when GetStandardPropertyColl runs, so Position and Orientation use
        /// whatever system was current at the last grid build.
        /// </summary>
        ReferenceSystems _referenceSystem;
        /// <summary>
        /// Null when the lamps disagree on the radius; the empty text then holds the min - max
        /// range.
        /// </summary>
        private float? _maxInfluenceSphereRadius;
        private string _maxInfluenceSphereRadiusEmptyText;
        /// <summary>
        /// Brightness, light-on and illuminable start at fixed values, and the constructor never
        /// reads them from the lamps.
        /// </summary>
        private float _brightness = 1.0f;
        private bool _castShadows;
        private bool _isLightOn = true;
        private bool _illuminable = true;
        /// <summary>
        /// Set only when the selection has no lamps, so it stays false whenever lamps are present.
        /// </summary>
        private readonly bool _isSetMaterialEnabled;
        /// <summary>
        /// Baseline for the Local orientation readout, reset after each orientation edit so that
        /// the readout measures from the last edit.
        /// </summary>
        private Quaternion _lastLocalOrientation;
        private LCSceneObject _firstSceneObject;
        /// <summary>
        /// Null when lamps are selected or material editing is off; otherwise the shared material,
        /// or LCMaterial.Default when materials differ.
        /// </summary>
        private LCMaterial _material;

        public SelectionVM(List<LCSceneObject> model, IRoomManager roomManager, ISelection selection, IGizmoProcessor gizmoProcessor,
            IColorsMap colorsMap, IInteractionService interactionService, SceneManager sceneManager) : base(model)
        {
            _roomManager = roomManager;
            _gizmoProcessor = gizmoProcessor;
            _colorsMap = colorsMap;
            _interactionService = interactionService;
            _sceneManager = sceneManager;
            _selection = selection;
            // Both subscriptions are removed in Dispose; without that the selection and room state
            // would keep calling into this instance.
            _selection.TransformBoxChanged += Selection_TransformBoxChanged;
            _roomManager.CurrentRoom.RoomState.ReferenceSystemChanged += OnReferenceSystemChanged;
            _firstSceneObject = model[0];
            // Taking the baseline now makes the first Local readout Inverse(q) * q, which is
            // identity for a unit quaternion.
            _lastLocalOrientation = _firstSceneObject.GetPivotGlobalTransforms().Orientation;
            _lamps = model.OfType<LCLamp>().ToList();
            // Union drops repeats, so a lamp that is both selected and a child of a selected
            // object is listed only once.
            _lamps = _lamps.Union(model.SelectMany(x => x.GetAllChildren<LCLamp>())).ToList();

            if (_lamps.Count > 0)
            {
                // The composite color starts white and is offered the distinct colors found across
                // all lamp descriptors.
                Color = new CompositeColorVM(CompositeColor.WhiteColor, interactionService,
                    _lamps.SelectMany(x => x.LampDescriptor.Colors).Distinct().ToList());
                Color.ColorChanged += ColorChanged;
                // Called only here, with at least one lamp, so First() inside it always has a
                // value.
                InitMaxInfluenceSphereRadius();
            }
            else
            {
                // The material path is taken only when no lamps are selected; any cluster ancestor
                // of any selected object turns it off.
                _isSetMaterialEnabled = !model.SelectMany(x => x.GetAllParents()).
                    Any(x => x is LCBaseCluster);//don't show the setting for Clusters and select clusters only
                if (_isSetMaterialEnabled)
                {
                    _material = GetMaterial();
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _selection.TransformBoxChanged -= Selection_TransformBoxChanged;
            _roomManager.CurrentRoom.RoomState.ReferenceSystemChanged -= OnReferenceSystemChanged;
            if (Color != null)
            {
                Color.ColorChanged -= ColorChanged;
            }

            // Clears the lamp and model lists, so afterwards the instance holds no scene objects.
            _lamps?.Clear();
            Model?.Clear();
        }

        public Vector3 Position
        {
            get
            {
                // World and Parent both report the selection center; Local always reads as zero,
                // so a local entry is an offset.
                switch (_referenceSystem)
                {
                    case ReferenceSystems.World:
                        return _selection.GetCenter();
                    case ReferenceSystems.Parent:
                        return _selection.GetCenter();
                    case ReferenceSystems.Local:
                        return Vector3.Zero;
                }
                return Vector3.Zero;
            }
            set
            {
                // In Local mode the entry is added to the center: with center (1,2,3) and entry
                // (0,0,1), SetPosition receives (1,2,4).
                SetPosition(_referenceSystem == ReferenceSystems.Local ? _selection.GetCenter() + value : value);
            }
        }

        public Quaternion Orientation
        {
            get
            {
                // World and Parent report the selection's combined orientation; Local reports the
                // rotation of the first object since the baseline.
                switch (_referenceSystem)
                {
                    case ReferenceSystems.World:
                        return _selection.GetTransforms.Orientation;
                    case ReferenceSystems.Parent:
                        return _selection.GetTransforms.Orientation;
                    case ReferenceSystems.Local:
                        var newLocalOrientation = _firstSceneObject.GetPivotGlobalTransforms().Orientation;
                        // Inverse(last) * current is identity until the first object turns; after
                        // a 30 degree turn it reads 30 degrees.
                        return Quaternion.Inverse(_lastLocalOrientation) * newLocalOrientation;
                }
                return Quaternion.Identity;
            }
            set
            {
                SetOrientation(value);
                // The baseline is read after SetOrientation, so the Local readout starts again
                // from this edit.
                _lastLocalOrientation = _firstSceneObject.GetPivotGlobalTransforms().Orientation;
            }
        }

        public float Brightness
        {
            get => _brightness;
            set
            {
                // History is written once the change reaches half the slider's tick of 0.01, so a
                // one-tick move, which float rounding leaves just under 0.01 (1 - 0.99f), dims the
                // lamps. Smaller moves still update the field without adding an undo step.
                if (Math.Abs(_brightness - value) >= 0.005f)
                {
                    HistoryCommandBuilder.Current.ChangeSelectedLampsBrightness(value, _colorsMap, _lamps.ToArray());
                }
                _brightness = value;
            }
        }

        public bool IsLightOn
        {
            get => _isLightOn;
            set
            {
                // Every set records a history command, even when the value is unchanged, and then
                // calls DoRefresh.
                _isLightOn = value;
                HistoryCommandBuilder.Current.SwitchLampsOnOff(_colorsMap, _lamps, _isLightOn);
                DoRefresh();
            }
        }

        private void InitMaxInfluenceSphereRadius()
        {
            // With radii 2, 5, 2 the distinct list is {2, 5}, giving null and the text "2 - 5";
            // with 4, 4 it gives 4.
            var distinctRadiuses = _lamps.Select(x => x.MaxInfluenceSphereRadius).Distinct().ToList();

            if (distinctRadiuses.Count > 1)
            {
                _maxInfluenceSphereRadius = null;
                _maxInfluenceSphereRadiusEmptyText = $"{distinctRadiuses.Min()} - {distinctRadiuses.Max()}";
            }
            else
            {
                _maxInfluenceSphereRadius = distinctRadiuses.First();
            }
            
        }

        public float? MaxInfluenceSphereRadius
        {
            get => _maxInfluenceSphereRadius;
            set
            {
                // Clearing the box in the mixed-value state sends null, which is ignored, so
                // nothing is recorded.
                if (value == null)
                {
                    return;
                }

                _maxInfluenceSphereRadius = value;
                HistoryCommandBuilder.Current.ChangeLampMaxInfluence(_maxInfluenceSphereRadius.Value, _lamps);
                DoRefresh();
            }
        }

        public bool CastShadows
        {
            get => _castShadows;
            set
            {
                _castShadows = value;
                HistoryCommandBuilder.Current.OnOffLampCastShadow(_castShadows, _lamps);
                DoRefresh();
            }
        }

        public bool Illuminable
        {
            get => _illuminable;
            set
            {
                _illuminable = value;
                // Opening a container groups the per-lamp changes into one history container
                // instead of one entry per lamp.
                HistoryCommandBuilder.Current.OpenContainer();
                _lamps.ForEach(x => HistoryCommandBuilder.Current.ChangeIlluminable(x, _illuminable));
                HistoryCommandBuilder.Current.CloseContainer();
                DoRefresh();
            }
        }

        public string SelectColorCommandText
        {
            get
            {
                return Resources.Select;
            }
        }

        public string SetMaterialCommandText
        {
            get
            {
                // The material button shows the current material's name, or an empty label when
                // there is none.
                if (_material is not null)
                {
                    return _material.Name;
                }
                return string.Empty;
            }
        }

        public string ResetPivotCommandText
        {
            get
            {
                return AlbeDor.UI.Strings.Resources.PivotPointEditor;
            }
        }

        public CompositeColorVM Color { get; set; }

        public bool IsReverse
        {
            // Needs every lamp to have address data marked reverse; All on an empty lamp list
            // returns true.
            get => _lamps?.All(x => x.AddressData != null && x.AddressData.IsReverse) == true;
            set
            {
                // A set passes address data shared by several lamps only once; with no lamps it is
                // empty and nothing is recorded.
                var lampsAddresses = _lamps.Select(x => x.AddressData).ToHashSet();
                if (!lampsAddresses.Any())
                {
                    return;
                }
                HistoryCommandBuilder.Current.ChangeLampDataReverse(lampsAddresses.ToList(), value);
            }
        }

        public int SelectedItemsCount => Model.Count;

        public int LampsCount => _lamps.Count;

        protected override List<ControlDescription> VisualAppearenceMap(VisualAppearenceTypes type)
        {
            // Only the Standart appearance produces controls; any other type yields an empty list.
            switch (type)
            {
                case VisualAppearenceTypes.Standart:
                    return GetStandardPropertyColl();
                default:
                    return new List<ControlDescription>();
            }
        }

        private void OnReferenceSystemChanged(object sender, EventArgs e)
        {
            // Rebuilding is what picks up the new reference system, because
            // GetStandardPropertyColl re-reads it.
            DoRefresh();
        }

        private void Selection_TransformBoxChanged(object sender, TransformsEventArgs e)
        {
            // Position and Orientation are computed on read, so they are re-notified whenever the
            // transform box moves.
            NotifyPropertyChanged(nameof(Position));
            NotifyPropertyChanged(nameof(Orientation));
        }

        private List<ControlDescription> GetStandardPropertyColl()
        {
            // Position, orientation and the lamp and material edits are enabled only in the scene
            // room. Elsewhere they stay visible but read-only.
            var writeAccess = _roomManager.CurrentRoomType == Rooms.Scene;
            // This is the only place the cached reference system is updated, before the labels and
            // values that depend on it.
            _referenceSystem = _roomManager.CurrentRoom.RoomState.ReferenceSystem;

            var retVal = new List<ControlDescription>();

            // The labels name the reference system so the user knows which frame the vector fields
            // use.
            GetRefSystemStrings(out string posStr, out string orientStr);
            retVal.Add(new ControlDescription()
            {
                PropertyName = nameof(Position),
                Control = ControlEnum.Vector3Single,
                DisplayName = posStr,
                Category = Resources.General,
                IsEnabled = writeAccess,
            });
            retVal.Add(new ControlDescription()
            {
                PropertyName = nameof(Orientation),
                Control = ControlEnum.Vector3Degree,
                DisplayName = orientStr,
                Category = Resources.General,
                IsEnabled = writeAccess
            });
            // The pivot buttons exist only in the scene room rather than appearing disabled; both
            // actions ask for confirmation first.
            if (writeAccess)
            {
                retVal.Add(new ControlDescription()
                {
                    PropertyName = nameof(ResetPivotCommandText),
                    Control = ControlEnum.ButtonsPanel,
                    DisplayName = Resources.Pivot,
                    Category = Resources.General,
                    ItemSource = new List<ButtonsPanelItem<PivotActions>>()
                    {
                        new(){ActionType = PivotActions.Reset, Action = new RelayCommand(_=>ResetPivot())},
                        new(){ActionType = PivotActions.ToCenterGroup, Action = new RelayCommand(_=>SetPivotToGeometryCenter())}
                    }
                });
            }

            // Read-only count of the selected objects, shown in every room.
            retVal.Add(new ControlDescription()
            {
                PropertyName = nameof(SelectedItemsCount),
                Control = ControlEnum.TextEdit,
                IsEnabled = false,
                DisplayName = Resources.SelectedItemsCount,
                Category = Resources.General
            });

            if (_roomManager.CurrentRoomType == Rooms.Engineering)
            {
                // The reversed checkbox appears only in the engineering room, and only when every
                // lamp has address data with more than one pixel.
                if (_lamps.All(x => x.AddressData != null && x.AddressData.PixelsCount > 1))
                {
                    retVal.Add(new() { PropertyName = nameof(IsReverse), DisplayName = Resources.Reversed, Control = ControlEnum.CheckBox, Category = Resources.Addressing });
                }
            }
            // The lamp section and the material button are exclusive: material is offered only
            // when no lamps are selected.
            if (_lamps.Any())
            {
                if (writeAccess)
                {
                    // Color is non-null here, since it is created whenever lamps exist.
                    retVal.Add(new ControlDescription()
                    {
                        PropertyName = nameof(SelectColorCommandText),
                        DisplayName = Resources.Color,
                        Control = ControlEnum.Button,
                        Category = Resources.Luminaries,
                        Action = Color.SetColor.Execute,
                        ActionTitle = Resources.Select,
                    });
                }

                retVal.Add(new ControlDescription()
                {
                    PropertyName = nameof(IsLightOn),
                    DisplayName = Resources.SwitchOnLight,
                    Control = ControlEnum.CheckBox,
                    Category = Resources.Luminaries,
                    IsEnabled = writeAccess,
                });

                // Slider range 0 to 10 with 0.01 steps; the Brightness setter's 0.005 threshold is
                // half of this step.
                retVal.Add(new ControlDescription()
                {
                    PropertyName = nameof(Brightness),
                    Control = ControlEnum.Slider,
                    DisplayName = Resources.Dimming,
                    Category = Resources.Luminaries,
                    Maximum = 10f,
                    Minimum = 0.0f,
                    TickFrequency = 0.01f,
                    Mask = "g2",
                    IsEnabled = writeAccess,
                });

                retVal.Add(new ControlDescription()
                {
                    PropertyName = nameof(CastShadows),
                    DisplayName = Resources.CastShadows,
                    Control = ControlEnum.CheckBox,
                    Category = Resources.Luminaries,
                    IsEnabled = writeAccess,
                });

                // Radius entry from 0 to 100 in steps of 1; in the mixed state it starts empty
                // because the value is null.
                retVal.Add(new ControlDescription()
                {
                    PropertyName = nameof(MaxInfluenceSphereRadius),
                    Control = ControlEnum.NumericUpDown,
                    TickFrequency = 1.0f,
                    Minimum = 0,
                    Maximum = 100f,
                    Mask = "g2",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = writeAccess,
                    DisplayName = Resources.InfluenceSphereRadius,
                    Category = Resources.Luminaries,
                });

                retVal.Add(new ControlDescription()
                {
                    PropertyName = nameof(LampsCount),
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    DisplayName = Resources.LuminariesCount,
                    Category = Resources.Luminaries
                });
            }
            else if (_isSetMaterialEnabled)
            {
                // The button opens the material dialog, and its label is SetMaterialCommandText.
                retVal.Add(new ControlDescription()
                {
                    PropertyName = nameof(SetMaterialCommandText),
                    DisplayName = Resources.Material,
                    Control = ControlEnum.ButtonWithLabel,
                    Category = Resources.Material,
                    Action = SetMaterial,
                    ActionTitle = Resources.Edit,
                    IsEnabled = writeAccess,
                });
            }

            return retVal;
        }

        private void SetPosition(Vector3 newPosition)
        {
            // Previous and initial gizmo values are both the current transforms, so the
            // manipulation runs from here to the new position.
            Transforms initGizmoValue = _selection.GetTransforms;
            ManipulationTypes menType = ManipulationTypes.Translate;

            ManipulationArgs rec = new()
            {
                GizmoPreviousValue = initGizmoValue,
                GizmoNewValue = new Transforms(newPosition, Quaternion.Identity, Vector3.One),
                InitGizmoValue = initGizmoValue,
                LcObjectInitValues = this.Model.ToDictionary(
                    x => x.Id, x => x.GetTransforms()),
                ManipulationType = menType,
            };
            _gizmoProcessor.ProcessGizmoOut(menType, rec);
        }

        private void SetOrientation(Quaternion newOrientation)
        {
            Transforms initGizmoValue = _selection.GetTransforms;
            ManipulationTypes menType = ManipulationTypes.Rotate;

            ManipulationArgs rec = new()
            {
                GizmoPreviousValue = initGizmoValue,
                GizmoNewValue = new(initGizmoValue.Position, newOrientation, Vector3.One),
                InitGizmoValue = initGizmoValue,
                LcObjectInitValues = this.Model.ToDictionary(x => x.Id, x => x.GetTransforms()),
                LcObjectInitCenter = this.Model.ToDictionary(x => x.Id, x => x.GetSelectionTransforms()),
                SelectionPivot = new Pivot { Position = _selection.GetCenter() },
                ManipulationType = menType,
            };
            _gizmoProcessor.ProcessGizmoOut(menType, rec);
        }

        private void GetRefSystemStrings(out string posStr, out string orientStr)
        {
            if (_referenceSystem == ReferenceSystems.Local)
            {
                posStr = Resources.PositionLocal;
                orientStr = Resources.OrientationLocal;
                return;
            }
            if (_referenceSystem == ReferenceSystems.Parent)
            {
                posStr = Resources.PositionParent;
                orientStr = Resources.OrientationParent;
                return;
            }
            // World is the fallback for any reference system other than Local or Parent.
            posStr = Resources.PositionWorld;
            orientStr = Resources.OrientationWorld;
        }

        private void ColorChanged(object sender, EventArgs e)
        {
            // Sends the composite color's model to every lamp as their default color in one
            // history call.
            HistoryCommandBuilder.Current.UpdateDefaultLampColor(Color.Model, _colorsMap, _lamps.ToArray());
        }

        private void SetMaterial()
        {
            // The dialog opens on the current material, or LCMaterial.Default when none is known,
            // and reports back through OnMaterialSelected.
            _interactionService.ShowSetMaterialDialog(_material ?? LCMaterial.Default, OnMaterialSelected);
        }

        private LCMaterial GetMaterial()
        {
            //clusters and lamps are processed by other logic
            if (_lamps.Count > 0)
            {
                return null;
            }

            // Selected entities give their own material ids; any other object gives the ids of its
            // entity descendants.
            var materialIds = new HashSet<int>();
            foreach (var obj in Model)
            {
                if (obj is LCSceneEntity entity)
                {
                    foreach (var matId in entity.GetAllMaterialIds())
                    {
                        materialIds.Add(matId);
                    }
                }
                else
                {
                    foreach (var matId in obj.GetAllChildren<LCSceneEntity>().SelectMany(x => x.GetAllMaterialIds()))
                    {
                        materialIds.Add(matId);
                    }

                }
            }

            var material = LCMaterial.Default;
            // Exactly one distinct id loads that material from the cache; zero or several ids
            // leave Default.
            if (materialIds.Count == 1)
            {
                material = _sceneManager.ResourceCache.GetMaterial(materialIds.FirstOrDefault());
            }
            return material;

        }

        private async void OnMaterialSelected(LCMaterial newMaterial)
        {
            // The wait indicator stays up while the history update runs on a background task.
            LCApplication.Instance.RaiseApplicationIsWaiting(true, Resources.SetMaterial);

            await Task.Factory.StartNew(() =>
            {
                HistoryCommandBuilder.Current.UpdateMaterial(newMaterial, Model);
            });

            LCApplication.Instance.RaiseApplicationIsWaiting(false, string.Empty);

            // The stored material and its label change only after the background update finishes.
            _material = newMaterial;
            NotifyPropertyChanged(nameof(SetMaterialCommandText));
        }

        private void SetPivotToGeometryCenter()
        {
            // A null interaction service makes the comparison fail, so the action returns without
            // changing anything.
            if (_interactionService?.ShowMessageBox(
                    Resources.ConfirmPivotToCenter,
                    Resources.Confirmation,
                    MessageWindowButtons.YesNo,
                    MessageWindowIcons.Question) != MessageWindowResult.Yes)
            {
                return;
            }

            var pivotTransforms = new Dictionary<LCSceneObject, Transforms>();
            var objectPositions = new Dictionary<LCSceneObject, Vector3>();

            // For each object the world center of its bounding box becomes the new pivot position.
            foreach (var sceneObject in Model)
            {
                var boundingBox = sceneObject.GetBoundingBox();
                var geometryCenter = boundingBox.GetCenter();

                // The center is turned into parent-local space for the pivot, and the pivot keeps
                // its orientation.
                var localGeometryCenter = TransformHelper.GetLocalPosition(geometryCenter, sceneObject.GetParentGlobalTransformation());
                var newPivotTransforms = new Transforms(localGeometryCenter, sceneObject.PivotPoint.Orientation, Vector3.One);
                pivotTransforms.Add(sceneObject, newPivotTransforms);

                // The object's global position is restated relative to a frame at the geometry
                // center with the current pivot orientation and scale.
                var currentTransforms = sceneObject.GetPivotGlobalTransforms();
                var newTransforms = new Transforms(geometryCenter, currentTransforms.Orientation, currentTransforms.Scale);
                var newObjectPosition = TransformHelper.GetLocalPosition(sceneObject.GetGlobalTransforms().Position, newTransforms);
                objectPositions.Add(sceneObject, newObjectPosition);
            }

            // The transformation bracket and the history container are each closed in a finally
            // block, so neither is left open if a move throws.
            _sceneManager.StartTransformation();
            try
            {
                HistoryCommandBuilder.Current.OpenContainer();
                try
                {
                    HistoryCommandBuilder.Current.MovePivotPoint(pivotTransforms);
                    HistoryCommandBuilder.Current.MoveObjects(objectPositions);
                }
                finally
                {
                    // Pivot and object moves are closed as one container marked undoable and
                    // groupable.
                    HistoryCommandBuilder.Current.CloseContainer(isUndoableCommand: true, isGroupable: true);
                }
            }
            finally
            {
                _sceneManager.EndTransformation();
            }
        }

        private void ResetPivot()
        {
            if (_interactionService?.ShowMessageBox(
                Resources.ConfirmResetToDefault,
                Resources.Confirmation,
                MessageWindowButtons.YesNo,
                MessageWindowIcons.Question) != MessageWindowResult.Yes)
            {
                return;
            }

            // The first dictionary pairs each object with its pivot-aware position and orientation
            // at unit scale; the second with zero position, identity rotation and its own scale.
            var newTransforms = new Dictionary<LCSceneObject, Transforms>();
            var defaultPivotTransforms = new Dictionary<LCSceneObject, Transforms>();

            foreach (var sceneObject in Model)
            {
                newTransforms.Add(sceneObject, new Transforms(sceneObject.PositionWithPivot, sceneObject.OrientationWithPivot, Vector3.One));
                defaultPivotTransforms.Add(sceneObject, new Transforms(Vector3.Zero, Quaternion.Identity, sceneObject.Scale));
            }

            // Uses the same bracket and finally structure as SetPivotToGeometryCenter, so both
            // edits go into one undoable, groupable container.
            _sceneManager.StartTransformation();
            try
            {
                HistoryCommandBuilder.Current.OpenContainer();
                try
                {
                    HistoryCommandBuilder.Current.MovePivotPoint(newTransforms);
                    HistoryCommandBuilder.Current.TransformObjects(defaultPivotTransforms);
                }
                finally
                {
                    HistoryCommandBuilder.Current.CloseContainer(isUndoableCommand: true, isGroupable: true);
                }
            }
            finally
            {
                _sceneManager.EndTransformation();
            }
        }
    }
}
