/*
 * Presents a scene object in the property grid. The grid shows its pivot position and orientation
 * in the room's current reference system (world, parent or local). If the object is a lamp or
 * contains lamps, it also shows lamp controls; otherwise it shows a material editor. Every edit
 * goes through HistoryCommandBuilder.Current, and each one sits inside an
 * OpenContainer/CloseContainer pair so that the pivot move and any object move form one history
 * step. Events from the model, the room state and the scene manager either raise property
 * notifications or call DoRefresh; Dispose unsubscribes them. _referenceSystem is reread only when
 * GetStandardPropertyColl runs. The getters, the setters and the labels all branch on that cached
 * value.
 */
using DevExpress.Mvvm.Xpf;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using AlbeDor.CommonEntities;
using System.Threading.Tasks;

namespace AlbeDor.ViewModel.PropertyGridItems.Base
{
    using Rooms = AlbeDor.Model.Rooms.Rooms;
    using UI = AlbeDor.UI.Strings.Resources;
    /// <summary>
    /// Generic base over LCSceneObject models. Derived classes reach the room manager through the
    /// protected RoomManager field and the pivot button panel through PivotControlDescription. They
    /// can rebuild the lamp list with CalculateLamps.
    /// </summary>
    public abstract class SceneObjectVM<T> : TreeVM<T> where T : LCSceneObject
    {
        protected const int ScaleRoundDigits = 3;
        private readonly SceneManager _sceneManager;
        /// <summary>
        /// The CurrentRoom.RoomState of this manager supplies the reference system, the
        /// pivot-selection flag and the ReferenceSystemChanged event used throughout the class.
        /// </summary>
        protected IRoomManager RoomManager;
        private readonly IColorsMap _colorsMap;
        private readonly IInteractionService _interactionService;
        
        /// <summary>
        /// Set only when the object has no lamps, and then true only if no ancestor is an
        /// LCBaseCluster. It stays false for lamps and lamp groups, so the material button is never
        /// offered for them.
        /// </summary>
        private readonly bool _isSetMaterialEnabled;
        /// <summary>
        /// Cached copy of RoomState.ReferenceSystem. The getters, SetPosition, SetOrientation and
        /// GetRefSystemStrings all read this copy, not the room state, so they follow the system
        /// that was current at the last property-list build.
        /// </summary>
        private ReferenceSystems _referenceSystem;

        /// <summary>
        /// Targets of every lamp command: the model itself when it is an LCLamp, followed by all
        /// LCLamp descendants.
        /// </summary>
        private readonly List<LCLamp> _lamps;
        /// <summary>
        /// Baselines for the Local reference system. Position is stored in the pivot's own axes and
        /// orientation as the pivot's global orientation. Local readings are measured from these
        /// values, so they read zero and identity right after each capture.
        /// </summary>
        private Vector3 _lastLocalPosition;
        private Quaternion _lastLocalOrientation;
        
        /// <summary>
        /// Current material shown on the material button. It is null for lamp objects and for
        /// objects under a cluster, because GetMaterial is only called when setting materials is
        /// enabled.
        /// </summary>
        private LCMaterial _material;

        /// <summary>
        /// Starts at 1 and is never read back from the lamps, so the slider shows the last value
        /// set through this view model.
        /// </summary>
        private float _lampsBrightness = 1f;
        private float? _maxInfluenceSphereRadius;
        private string _maxInfluenceSphereRadiusEmptyText;
        /// <summary>
        /// Both flags are seeded only when the model itself is a lamp. For a group, the lamps'
        /// actual states are not consulted, and IsLightOn starts as true.
        /// </summary>
        private bool _castShadows;
        private bool _isLightOn = true;
        
        
        /// <summary>
        /// Throws ArgumentNullException for a null manager or service. It then wires up events,
        /// captures the Local baselines and splits the object into either the lamp case (with a
        /// colour editor) or the material case.
        /// </summary>
        protected SceneObjectVM(T model, SceneManager sceneManager, IRoomManager roomManager, IColorsMap colorsMap, IInteractionService interactionService) : base(model)
        {
            _sceneManager = sceneManager ?? throw new ArgumentNullException(nameof(sceneManager));
            RoomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));
            _colorsMap = colorsMap ?? throw new ArgumentNullException(nameof(colorsMap));
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            
            // The pivot button panel binds to ResetPivotCommandText and offers Reset and
            // ToCenterGroup. Its IsEnabled is fixed here from the room type at construction, so it
            // is not re-evaluated when the room changes.
            PivotControlDescription = new ControlDescription
            {
                PropertyName = nameof(ResetPivotCommandText),
                Control = ControlEnum.ButtonsPanel,
                DisplayName = UI.Pivot,
                Category = UI.General,
                ItemSource = new List<ButtonsPanelItem<PivotActions>>
                {
                    new(){ ActionType = PivotActions.Reset, Action = new RelayCommand(_ => ResetPivot()) },
                    new(){ ActionType = PivotActions.ToCenterGroup, Action = new RelayCommand(_ => SetPivotToGeometryCenter())}
                },
                IsEnabled = RoomManager.CurrentRoomType == Rooms.Scene
            };
            
            // Each of these subscriptions is removed in Dispose. Any new subscription needs a
            // matching removal there, or the view model stays attached to the model and managers.
            model.PositionChanged += Model_PositionChanged;
            model.OrientationChanged += Model_OrientationChanged;
            model.IsLockedChanged += Model_IsLockedChanged;
            RoomManager.CurrentRoom.RoomState.ReferenceSystemChanged += OnReferenceSystemChanged;
            _sceneManager.IsTransformStateChanged += OnIsTransformStateChanged;
            // Rotates the pivot position by the inverse pivot orientation. For example, a pivot at
            // (1,0,0) with identity orientation gives a baseline of (1,0,0), so the Local position
            // reads (0,0,0) until the pivot moves.
            _lastLocalPosition = Vector3.Transform(Model.PivotPoint.Position, Quaternion.Inverse(Model.PivotPoint.Orientation));
            // With this baseline, the Local orientation getter computes Inverse(baseline) *
            // current, which is identity until the pivot rotates.
            _lastLocalOrientation = Model.GetPivotGlobalTransforms().Orientation;
            
            _lamps = new List<LCLamp>();
            // A lamp model is added first, and its own switch, shadow and influence-radius values
            // seed the backing fields.
            if (model is LCLamp modelLamp)
            {
                _lamps.Add(modelLamp);
                _isLightOn = modelLamp.IsLightOn;
                _castShadows = modelLamp.CastShadows;
                _maxInfluenceSphereRadius = modelLamp.MaxInfluenceSphereRadius;
            }
            _lamps.AddRange(model.GetAllChildren<LCLamp>());

            if (_lamps.Any())
            {
                // The colour editor starts from white and is given the distinct colours of all
                // lamp descriptors. Color stays null when there are no lamps, which is why Dispose
                // checks it before unsubscribing.
                Color = new CompositeColorVM(CompositeColor.WhiteColor, interactionService, _lamps.SelectMany(x => x.LampDescriptor.Colors).Distinct().ToList());
                Color.ColorChanged += ColorChanged;
            }
            else
            {
                // Only objects without lamps get a material. A material is also blocked when any
                // ancestor is a cluster.
                _isSetMaterialEnabled = !model.GetAllParents().Any(x => x is LCBaseCluster);
                if (_isSetMaterialEnabled)
                {
                    _material = GetMaterial();
                }
            }
        }
        
        /// <summary>
        /// When an interactive transform ends (isTransformState false) in Local mode, both
        /// baselines are recaptured and notifications are raised. The local readout then restarts
        /// from zero and identity at the pivot's new place. In World and Parent modes nothing is
        /// recaptured.
        /// </summary>
        private void OnIsTransformStateChanged(bool isTransformState)
        {
            if (!isTransformState && _referenceSystem == ReferenceSystems.Local)
            {
                _lastLocalPosition = Vector3.Transform(Model.PivotPoint.Position, Quaternion.Inverse(Model.PivotPoint.Orientation));
                NotifyPropertyChanged(nameof(Position));
                _lastLocalOrientation = Model.GetPivotGlobalTransforms().Orientation;
                NotifyPropertyChanged(nameof(Orientation));
            }
        }

        /// <summary>
        /// Built in the constructor but never added to the lists returned here. It is exposed for
        /// derived classes to include.
        /// </summary>
        protected ControlDescription PivotControlDescription { get; }
        
        /// <summary>
        /// DoRefresh comes from the base class. The cached reference system is only updated when
        /// GetStandardPropertyColl runs again.
        /// </summary>
        private void OnReferenceSystemChanged(object sender, EventArgs e)
        {
            DoRefresh();
        }

        public Vector3 Position
        {
            get
            {
                // _referenceSystem is refreshed only in GetStandardPropertyColl. Until the
                // property list has been built, the field holds its default enum value.
                switch (_referenceSystem)
                {
                    // World: the pivot's global position from GetPivotGlobalTransforms.
                    case ReferenceSystems.World:
                        return Model.GetPivotGlobalTransforms().Position;
                    // Parent: the pivot's stored position, which SetPosition's Parent branch also
                    // writes unchanged.
                    case ReferenceSystems.Parent:
                        return Model.PivotPoint.Position;
                    // Local: the current pivot position in its own axes minus the baseline. With
                    // identity orientation, a pivot moved from (1,0,0) to (3,0,0) reads (2,0,0).
                    case ReferenceSystems.Local:
                        Vector3 globalPos = Vector3.Transform(Model.PivotPoint.Position, Quaternion.Inverse(Model.PivotPoint.Orientation));
                        return globalPos - _lastLocalPosition;
                }

                // Reached only for enum values other than the three handled systems.
                return Vector3.Zero;
            }
            set
            {
                // The baseline is taken from the pivot as it stands after SetPosition returns. In
                // Local mode each typed value is therefore treated as a fresh offset from the
                // pivot, not an absolute coordinate.
                SetPosition(value);
                _lastLocalPosition = Vector3.Transform(Model.PivotPoint.Position, Quaternion.Inverse(Model.PivotPoint.Orientation));
            }
        }

        public Quaternion Orientation
        {
            get
            {
                switch (_referenceSystem)
                {
                    // World and Parent return the global and stored pivot orientations. Local
                    // returns the rotation made since the baseline was captured.
                    case ReferenceSystems.World:
                        return Model.GetPivotGlobalTransforms().Orientation;
                    case ReferenceSystems.Parent:
                        return Model.PivotPoint.Orientation;
                    case ReferenceSystems.Local:
                        Quaternion globalOrientation = Model.GetPivotGlobalTransforms().Orientation;
                        return Quaternion.Inverse(_lastLocalOrientation) * globalOrientation;
                }

                // Fallback for any reference system value not handled above.
                return Quaternion.Identity;
            }
            set
            {
                // As with Position, the baseline is reset after the edit, so a Local entry is
                // always a rotation relative to the pivot's current orientation.
                SetOrientation(value);
                _lastLocalOrientation = Model.GetPivotGlobalTransforms().Orientation;
            }
        }
        
        public float LampsBrightness
        {
            get => _lampsBrightness;
            set
            {
                // Changes of 0.001 or less issue no history command, but the field still stores
                // the value. For example, going from 1.0 to 1.0005 updates the slider but leaves
                // the lamps untouched.
                if (Math.Abs(_lampsBrightness - value) > 0.001f)
                {
                    HistoryCommandBuilder.Current.ChangeSelectedLampsBrightness(value, _colorsMap, _lamps.ToArray());
                }
                _lampsBrightness = value;
            }
        }
        
        public bool IsLightOn
        {
            get => _isLightOn;
            // Every assignment issues a command and a refresh, even when the value is unchanged.
            // All lamps are switched to the same state.
            set
            {
                _isLightOn = value;
                HistoryCommandBuilder.Current.SwitchLampsOnOff(_colorsMap, _lamps, _isLightOn);
                DoRefresh();
            }
        }

        private void InitMaxInfluenceSphereRadius()
        {
            List<float> values = _lamps.Select(static x => x.MaxInfluenceSphereRadius).Distinct().ToList();
            if (values.Count > 1)
            {
                _maxInfluenceSphereRadius = null;
                _maxInfluenceSphereRadiusEmptyText = $"{values.Min()} - {values.Max()}";
            }
            else
            {
                _maxInfluenceSphereRadius = values.First();
            }
        }
        
        public float? MaxInfluenceSphereRadius
        {
            get => _maxInfluenceSphereRadius;
            // A null value is ignored entirely: no field change, no command and no refresh. A
            // non-null value is applied to every lamp in _lamps.
            set
            {
                if (!value.HasValue)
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
            // There is no equality check: each assignment sends the shadow flag to all lamps and
            // refreshes the grid.
            set
            {
                _castShadows = value;
                HistoryCommandBuilder.Current.OnOffLampCastShadow(_castShadows, _lamps);
                DoRefresh();
            }
        }

        /// <summary>
        /// Non-null only when the object has lamps. GetStandardPropertyColl only reaches
        /// Color.SetColor inside the lamp branch.
        /// </summary>
        public CompositeColorVM Color { get; set; }

        /// <summary>
        /// Label of the material button, shown as an empty string while no material is known.
        /// </summary>
        public string SetMaterialCommandText => _material is not null ? _material.Name : string.Empty;
        public string SelectColorCommandText => UI.Select;
        public string ResetPivotCommandText => UI.PivotPointEditor;
        public int LampsCount => _lamps.Count;

        /// <summary>
        /// Unsubscribes the same handlers the constructor attached. Color is unhooked only if it
        /// was created, and the lamp list is emptied before the base dispose.
        /// </summary>
        public override void Dispose()
        {
            Model.PositionChanged -= Model_PositionChanged;
            Model.OrientationChanged -= Model_OrientationChanged;
            Model.IsLockedChanged -= Model_IsLockedChanged;
            RoomManager.CurrentRoom.RoomState.ReferenceSystemChanged -= OnReferenceSystemChanged;
            _sceneManager.IsTransformStateChanged -= OnIsTransformStateChanged;
            if (Color is not null)
            {
                Color.ColorChanged -= ColorChanged;
            }
            _lamps?.Clear();
            base.Dispose();
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            List<ControlDescription> properties = base.GetStandardPropertyColl();
            // This is the only place the cached reference system is refreshed. Position,
            // Orientation, the setters and the labels all follow it from here on.
            _referenceSystem = RoomManager.CurrentRoom.RoomState.ReferenceSystem;
            bool isRealView = RoomManager.CurrentRoomType == Rooms.Scene;
            // Geometry is editable only in the scene room, for a visible, unlocked model.
            bool isModifyGeometryEnabled = isRealView && Model.IsVisible && !Model.IsLocked;
            GetRefSystemStrings(out string propertyPositionDisplayName, out string propertyOrientationDisplayName);
            properties.AddRange(new[]
            {
                new ControlDescription { IsEnabled = isModifyGeometryEnabled, PropertyName = nameof(Position), Control = ControlEnum.Vector3Single, DisplayName = propertyPositionDisplayName, Category = UI.General},
                new ControlDescription { IsEnabled = isModifyGeometryEnabled, PropertyName = nameof(Orientation), Control = ControlEnum.Vector3Degree, DisplayName = propertyOrientationDisplayName, Category = UI.General }
            });
            if (_lamps.Any())
            {
                // The lamp section is skipped only when the lone lamp is the model itself. A
                // single selected lamp gets no section, while a group holding one lamp child gets
                // one showing a count of 1.
                if (_lamps.Count != 1 || _lamps.FirstOrDefault() != Model)
                {
                    // The colour button exists only in the scene room. The remaining lamp controls
                    // are always listed but are disabled outside it.
                    if (isRealView)
                    {
                        properties.Add(new ControlDescription{PropertyName = nameof(SelectColorCommandText), DisplayName = UI.Color, Control = ControlEnum.Button, Category = UI.Luminaries, Action = Color.SetColor.Execute, ActionTitle = UI.Select});
                    }
                    properties.Add(new ControlDescription{PropertyName = nameof(IsLightOn), DisplayName = UI.SwitchOnLight, Control = ControlEnum.CheckBox, Category = UI.Luminaries, IsEnabled = isRealView});
                    // The slider runs from 0 to 10 in steps of 0.01. Values are formatted with
                    // "g2".
                    properties.Add(new ControlDescription{PropertyName = nameof(LampsBrightness), Control = ControlEnum.Slider, DisplayName = UI.Dimming, Category = UI.Luminaries, Maximum = 10, Minimum = 0, TickFrequency = 0.01f, Mask = "g2", IsEnabled = isRealView});
                    properties.Add(new ControlDescription{PropertyName = nameof(CastShadows), DisplayName = UI.CastShadows, Control = ControlEnum.CheckBox, Category = UI.Luminaries, IsEnabled = isRealView});
                    // Radius editor limited to 0–100 in steps of 1. Its value binds to the
                    // nullable MaxInfluenceSphereRadius, whose setter ignores null.
                    properties.Add(new ControlDescription { PropertyName = nameof(MaxInfluenceSphereRadius), Control = ControlEnum.NumericUpDown, TickFrequency = 1f, Minimum = 0, Maximum = 100f, Mask = "g2", MaskType = MaskEnum.Numeric, IsEnabled = isRealView, DisplayName = UI.InfluenceSphereRadius, Category = UI.Luminaries });
                    // Always read-only; it only shows how many lamps the commands will affect.
                    properties.Add(new ControlDescription { IsEnabled = false, PropertyName = nameof(LampsCount), Control = ControlEnum.TextEdit, DisplayName = UI.LuminariesCount, Category = UI.Luminaries });
                }
            }
            else
            {
                if (_isSetMaterialEnabled)
                {
                    // The Edit action opens the material dialog through SetMaterial. The button is
                    // disabled outside the scene room.
                    properties.Add(new ControlDescription { PropertyName = nameof(SetMaterialCommandText), DisplayName = UI.Material, Control = ControlEnum.ButtonWithLabel, ActionTitle = UI.Edit, Category = UI.Material, Action = SetMaterial, IsEnabled = isRealView });
                }
            }
            return properties;
        }


        /// <summary>
        /// Read-only Position/Orientation pair with the same reference-system labels and no
        /// category. It uses the cached reference system as last read by GetStandardPropertyColl.
        /// </summary>
        protected override List<ControlDescription> GetAttachPropertyColl()
        {
            GetRefSystemStrings(out string propertyPositionDisplayName, out string propertyOrientationDisplayName);
            List<ControlDescription> descriptions = new List<ControlDescription>();
            descriptions.AddRange(
            [
                new ControlDescription { PropertyName = nameof(Position), Control = ControlEnum.Vector3Single, DisplayName = propertyPositionDisplayName, IsEnabled = false },
                new ControlDescription { PropertyName = nameof(Orientation), Control = ControlEnum.Vector3Degree, DisplayName = propertyOrientationDisplayName, IsEnabled = false },
            ]);
            return descriptions;
        }

        /// <summary>
        /// Rebuilds the list from descendants only. Unlike the constructor, it does not add the
        /// model itself, and it does not rebuild Color or reseed the lamp fields.
        /// </summary>
        protected void CalculateLamps()
        {
            _lamps.Clear();
            _lamps.AddRange(Model.GetAllChildren<LCLamp>());
        }
        
        /// <summary>
        /// Each branch builds two one-entry dictionaries keyed by Model. One holds the new pivot
        /// transform for MovePivotPoint; the other holds the model's position relative to the new
        /// pivot for MoveObjects. Both are queued in one history container, and the object moves
        /// only when RoomState.IsPivotSelected is set. The pivot keeps its current orientation with
        /// unit scale.
        /// </summary>
        private void SetPosition(Vector3 newPosition)
        {
            if (_referenceSystem == ReferenceSystems.World)
            {
                // если мировая система координат - перевести в локальную основного объекта, pivota не учитывается
                Vector3 localPos = TransformHelper.GetLocalPosition(newPosition, Model.GetParentGlobalTransformation());
                // The typed world value is converted with the parent's global transformation
                // before being written to the pivot, matching the space that PivotPoint.Position
                // uses.
                Transforms mainLocalTransforms = new Transforms(localPos, Model.PivotPoint.Orientation, Vector3.One);
                Dictionary<LCSceneObject, Transforms> objLocalTransforms = new()
                {
                    [Model] = mainLocalTransforms
                };

                // The new pivot in world space keeps the old orientation and scale. The model's
                // global position is then expressed relative to it for the optional object move.
                Transforms pivotTransforms = Model.GetPivotGlobalTransforms();
                Transforms newPivotTransforms = new Transforms(newPosition, pivotTransforms.Orientation, pivotTransforms.Scale);
                Vector3 localPosition = TransformHelper.GetLocalPosition(Model.GetGlobalTransforms().Position, newPivotTransforms);
                Dictionary<LCSceneObject, Vector3> objLocalPositions = new()
                {
                    [Model] = localPosition
                };
                var historyBuilder = HistoryCommandBuilder.Current;
                historyBuilder.OpenContainer();
                historyBuilder.MovePivotPoint(objLocalTransforms);
                // Without pivot selection, only the pivot moves and the object stays where it is.
                if (RoomManager.CurrentRoom.RoomState.IsPivotSelected)
                {
                    historyBuilder.MoveObjects(objLocalPositions);
                }
                historyBuilder.CloseContainer(null, true, true);
            }
            else if (_referenceSystem == ReferenceSystems.Parent)
            {
                // The typed value already lies in the pivot's stored space, so it goes to the
                // pivot unchanged. parentPosition, derived with the parent's global
                // transformation, places newPivotTransforms when the model's relative position is
                // computed.
                Vector3 parentPosition = TransformHelper.GetPositionInParentCoordinate(newPosition, Model.GetParentGlobalTransformation());
                Vector3 pivotPointPosition = newPosition;
                
                Transforms mainLocalTransforms = new Transforms(pivotPointPosition, Model.PivotPoint.Orientation, Vector3.One);
                Dictionary<LCSceneObject, Transforms> objLocalTransforms = new()
                {
                    [Model] = mainLocalTransforms
                };

                Transforms pivotTransforms = Model.GetPivotGlobalTransforms();
                Transforms newPivotTransforms = new Transforms(parentPosition, pivotTransforms.Orientation, pivotTransforms.Scale);
                Vector3 localPosition = TransformHelper.GetLocalPosition(Model.GetGlobalTransforms().Position, newPivotTransforms);
            
                Dictionary<LCSceneObject, Vector3> objLocalPositions = new()
                {
                    [Model] = localPosition
                };
                var historyBuilder = HistoryCommandBuilder.Current;
                historyBuilder.OpenContainer();
                historyBuilder.MovePivotPoint(objLocalTransforms);
                if (RoomManager.CurrentRoom.RoomState.IsPivotSelected)
                {
                    historyBuilder.MoveObjects(objLocalPositions);
                }
                historyBuilder.CloseContainer(null, true, true);
            }
            else // локальная
            {
                // The typed value is an offset along the pivot's own axes from its current
                // position. For example, with the pivot at (2,0,0) and identity orientation,
                // entering (1,0,0) gives (3,0,0).
                var pivotGlobalPos = Model.PivotPoint.Position + Vector3.Transform(newPosition, Model.PivotPoint.Orientation);
                
                // Converted as in the Parent branch so that newPivotTransforms can give the
                // model's position relative to the moved pivot.
                Vector3 mainObjLocalPos = TransformHelper.GetPositionInParentCoordinate(pivotGlobalPos, Model.GetParentGlobalTransformation());
                Transforms mainLocalTransforms = new Transforms(pivotGlobalPos, Model.PivotPoint.Orientation, Vector3.One);
                Dictionary<LCSceneObject, Transforms> objLocalTransforms = new()
                {
                    [Model] = mainLocalTransforms
                };

                Transforms pivotTransforms = Model.GetPivotGlobalTransforms();
                Transforms newPivotTransforms = new Transforms(mainObjLocalPos, pivotTransforms.Orientation, pivotTransforms.Scale);
                Vector3 localPivotChildPositionDelta = TransformHelper.GetLocalPosition(Model.GetGlobalTransforms().Position, newPivotTransforms);
            
                Dictionary<LCSceneObject, Vector3> objLocalPositions = new()
                {
                    [Model] = localPivotChildPositionDelta
                };
                
                var historyBuilder = HistoryCommandBuilder.Current;
                historyBuilder.OpenContainer();
                historyBuilder.MovePivotPoint(objLocalTransforms);
                if (RoomManager.CurrentRoom.RoomState.IsPivotSelected)
                {
                    historyBuilder.MoveObjects(objLocalPositions);
                }
                historyBuilder.CloseContainer(null, true, true);
            }
        }

        /// <summary>
        /// Mirrors SetPosition for rotation. The pivot gets the new orientation at its current
        /// position, and the model gets a full transform relative to the rotated pivot. Here
        /// TransformObjects, when pivot selection allows it, is queued before MovePivotPoint, the
        /// reverse of SetPosition's order.
        /// </summary>
        private void SetOrientation(Quaternion newOrientation)
        {
            
            if(_referenceSystem == ReferenceSystems.World)
            {
                // The world orientation is made relative to the parent's global orientation, or to
                // identity when the model has no parent.
                Quaternion localRot = TransformHelper.GetLocalOrientation(newOrientation, Model.Parent == null ? Quaternion.Identity : Model.Parent.GetGlobalTransforms().Orientation);
                Transforms mainLocalTransforms = new Transforms(Model.PivotPoint.Position, localRot, Vector3.One);
                Dictionary<LCSceneObject, Transforms> objLocalTransforms = new()
                {
                    [Model] = mainLocalTransforms
                };

                Transforms pivotTransforms = Model.GetPivotGlobalTransforms();
                // The rotated pivot in world space keeps its position and scale. The model's
                // global transform is then expressed relative to it.
                Transforms pivotTransformsPwcs = new Transforms(pivotTransforms.Position, newOrientation, pivotTransforms.Scale);
                
                Transforms pivotWcsLocalTransformsDelta = TransformHelper.GetLocalTransform(Model.GetGlobalTransforms(), pivotTransformsPwcs);
                // The relative transform's scale is overwritten with the model's own scale, so
                // TransformObjects keeps the object's current scale.
                pivotWcsLocalTransformsDelta.Scale = Model.Scale;
                
                Dictionary<LCSceneObject, Transforms> objLocalPivotTransformDeltas = new()
                {
                    [Model] = pivotWcsLocalTransformsDelta
                };
                
                var historyBuilder = HistoryCommandBuilder.Current;
                historyBuilder.OpenContainer();
                if (RoomManager.CurrentRoom.RoomState.IsPivotSelected)
                {
                    historyBuilder.TransformObjects(objLocalPivotTransformDeltas);
                }
                historyBuilder.MovePivotPoint(objLocalTransforms);
                historyBuilder.CloseContainer(null, true, true);
            }
            else if (_referenceSystem == ReferenceSystems.Parent)
            {
                // The typed value goes to the pivot as is. The parent's global orientation is
                // combined with it only to build the world-space pivot used for the model's
                // relative transform.
                Quaternion pivotPointOnLCS = TransformHelper.GetOrientationInParentCoordinate(newOrientation, Model.GetParentGlobalTransformation().Orientation);
                Transforms mainLocalTransforms = new Transforms(Model.PivotPoint.Position, newOrientation, Vector3.One);
                Dictionary<LCSceneObject, Transforms> objLocalTransforms = new()
                {
                    [Model] = mainLocalTransforms
                };

                Transforms pivotTransforms = Model.GetPivotGlobalTransforms();
                Transforms pivotTransformsPwcs = new Transforms(pivotTransforms.Position, pivotPointOnLCS, pivotTransforms.Scale);
                Transforms pivotWcsLocalTransformsDelta = TransformHelper.GetLocalTransform(Model.GetGlobalTransforms(), pivotTransformsPwcs);
                pivotWcsLocalTransformsDelta.Scale = Model.Scale;
                
                Dictionary<LCSceneObject, Transforms> objLocalPivotTransformDeltas = new()
                {
                    [Model] = pivotWcsLocalTransformsDelta
                };
                
                var historyBuilder = HistoryCommandBuilder.Current;
                historyBuilder.OpenContainer();
                if (RoomManager.CurrentRoom.RoomState.IsPivotSelected)
                {
                    historyBuilder.TransformObjects(objLocalPivotTransformDeltas);
                }
                historyBuilder.MovePivotPoint(objLocalTransforms);
                historyBuilder.CloseContainer(null, true, true);
            }
            else // Local Rotate
            {
                // The typed rotation is composed onto the current pivot orientation. For rotations
                // about one axis, the angles add: 90° about Y plus 10° about Y gives 100° about Y.
                Quaternion pivotPointOnLCS = Model.PivotPoint.Orientation * newOrientation;
                Quaternion mainOrientationDelta = TransformHelper.GetOrientationInParentCoordinate(pivotPointOnLCS, Model.GetParentGlobalTransformation().Orientation);
                var mainLocalTransforms = new Transforms(Model.PivotPoint.Position, pivotPointOnLCS, Vector3.One);;
                Dictionary<LCSceneObject, Transforms> objLocalTransforms = new()
                {
                    [Model] = mainLocalTransforms
                };

                Transforms pivotTransforms = Model.GetPivotGlobalTransforms();
                Transforms pivotTransformsPwcs = new Transforms(pivotTransforms.Position, mainOrientationDelta, pivotTransforms.Scale);
                Transforms pivotWcsLocalTransformsDelta = TransformHelper.GetLocalTransform(Model.GetGlobalTransforms(), pivotTransformsPwcs);
                pivotWcsLocalTransformsDelta.Scale = Model.Scale;
                
                Dictionary<LCSceneObject, Transforms> objLocalPivotTransformDeltas = new()
                {
                    [Model] = pivotWcsLocalTransformsDelta
                };
                
                var historyBuilder = HistoryCommandBuilder.Current;
                historyBuilder.OpenContainer();
                if (RoomManager.CurrentRoom.RoomState.IsPivotSelected)
                {
                    historyBuilder.TransformObjects(objLocalPivotTransformDeltas);
                }
                historyBuilder.MovePivotPoint(objLocalTransforms);
                historyBuilder.CloseContainer(null, true, true);
            }
        }
        
        /// <summary>
        /// Model changes only raise notifications. In Local mode the baselines stay put, so the
        /// reading shows the change since the last capture.
        /// </summary>
        private void Model_OrientationChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Orientation));
        }
        
        private void Model_PositionChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Position));
        }

        /// <summary>
        /// Locking changes whether Position and Orientation are editable, so the whole list is
        /// rebuilt.
        /// </summary>
        private void Model_IsLockedChanged(object sender, EventArgs e)
        {
            DoRefresh();
        }
        
        /// <summary>
        /// Any value other than Local or Parent falls through to the World labels, whereas the
        /// Position and Orientation getters return zero and identity for such values.
        /// </summary>
        private void GetRefSystemStrings(out string posStr, out string orientStr)
        {
            if (_referenceSystem == ReferenceSystems.Local)
            {
                posStr = UI.PositionLocal;
                orientStr = UI.OrientationLocal;
            }
            else if (_referenceSystem == ReferenceSystems.Parent)
            {
                posStr = UI.PositionParent;
                orientStr = UI.OrientationParent;
            }
            else
            {
                posStr = UI.PositionWorld;
                orientStr = UI.OrientationWorld;
            }
        }
                
        /// <summary>
        /// Applies the editor's colour model to every lamp in one command, together with the
        /// colours map.
        /// </summary>
        private void ColorChanged(object sender, EventArgs e)
        {
            HistoryCommandBuilder.Current.UpdateDefaultLampColor(Color.Model, _colorsMap, _lamps.ToArray());
        }

        private void SetMaterial()
        {
            // The dialog starts from the current material, or from LCMaterial.Default when none is
            // known. The choice arrives through OnMaterialSelected.
            _interactionService.ShowSetMaterialDialog(_material ?? LCMaterial.Default, OnMaterialSelected);
        }

        /// <summary>
        /// Collects distinct material ids from the entity itself, or from all descendant entities
        /// when the model is not an entity. Only a single id is looked up in the resource cache.
        /// Zero or several ids give LCMaterial.Default, so the ids {4,4,7} collapse to {4,7} and
        /// yield Default.
        /// </summary>
        private LCMaterial GetMaterial()
        {
            if (_lamps.Any())
            {
                return null;
            }
            HashSet<int> materialIds = new HashSet<int>();
            if (Model is LCSceneEntity entity)
            {
                foreach (int matId in entity.GetAllMaterialIds())
                {
                    materialIds.Add(matId);
                }
            }
            else
            {
                foreach (int matId in Model.GetAllChildren<LCSceneEntity>().SelectMany(x => x.GetAllMaterialIds()))
                {
                    materialIds.Add(matId);
                }
            }
            LCMaterial material = LCMaterial.Default;
            if (materialIds.Count == 1)
            {
                material = _sceneManager.ResourceCache.GetMaterial(materialIds.FirstOrDefault());
            }
            return material;
        }

        /// <summary>
        /// The application waiting state brackets the update, which runs on a task from
        /// Task.Factory.StartNew. The field and the button label change only after that task
        /// finishes.
        /// </summary>
        private async void OnMaterialSelected(LCMaterial newMaterial)
        {
            LCApplication.Instance.RaiseApplicationIsWaiting(true, UI.SetMaterial);
            await Task.Factory.StartNew(() =>
            {
                HistoryCommandBuilder.Current.UpdateMaterial(newMaterial, new List<LCSceneObject> { Model });
            });
            LCApplication.Instance.RaiseApplicationIsWaiting(false, string.Empty);
            _material = newMaterial;
            NotifyPropertyChanged(nameof(SetMaterialCommandText));
        }

        /// <summary>
        /// Moves the pivot to the centre of the model's bounding box, keeping the pivot's
        /// orientation. The object's position relative to the new pivot is always queued, without
        /// the IsPivotSelected check used by SetPosition.
        /// </summary>
        private void SetPivotToGeometryCenter()
        {
            var bb = Model.GetBoundingBox();
            Vector3 bbCenter = bb.GetCenter();
            // The box centre is converted with the parent's global transformation for the pivot.
            // The raw centre places newPivotTransforms when the model's relative position is
            // computed.
            Vector3 localPos = TransformHelper.GetLocalPosition(bbCenter, Model.GetParentGlobalTransformation());
            Transforms mainLocalTransforms = new Transforms(localPos, Model.PivotPoint.Orientation, Vector3.One);
            Dictionary<LCSceneObject, Transforms> objLocalTransforms = new()
            {
                [Model] = mainLocalTransforms
            };

            Transforms pivotTransforms = Model.GetPivotGlobalTransforms();
            Transforms newPivotTransforms = new Transforms(bbCenter, pivotTransforms.Orientation, pivotTransforms.Scale);
            Vector3 relativePos = TransformHelper.GetLocalPosition(Model.GetGlobalTransforms().Position, newPivotTransforms);
            Dictionary<LCSceneObject, Vector3> objLocalPositions = new()
            {
                [Model] = relativePos
            };
            
            // The nested finally blocks close the history container and end the transformation
            // even if a command throws, so neither is left open.
            _sceneManager.StartTransformation();
            try
            {
                var historyBuilder = HistoryCommandBuilder.Current;
                historyBuilder.OpenContainer();
                try
                {
                    historyBuilder.MovePivotPoint(objLocalTransforms);
                    historyBuilder.MoveObjects(objLocalPositions);
                }
                finally
                {
                    historyBuilder.CloseContainer(null, true, true);
                }
            }
            finally
            {
                _sceneManager.EndTransformation();
            }
        }

        /// <summary>
        /// Returns the pivot to the model's PositionWithPivot and OrientationWithPivot. The object
        /// transform is zero position and identity rotation with the current scale, which places
        /// the model at its pivot.
        /// </summary>
        private void ResetPivot()
        {
            Transforms pivotInitialTransforms = new Transforms(Model.PositionWithPivot, Model.OrientationWithPivot, Vector3.One);
            Dictionary<LCSceneObject, Transforms> objLocalTransforms = new()
            {
                [Model] = pivotInitialTransforms
            };

            Transforms pivotTransforms = new Transforms(Vector3.Zero, Quaternion.Identity, Model.Scale);
            Dictionary<LCSceneObject, Transforms> objLocalPivotTransformDeltas = new()
            {
                [Model] = pivotTransforms
            };
            
            // Unlike SetPivotToGeometryCenter, StartTransformation is called inside the try, so
            // EndTransformation runs even when StartTransformation itself throws.
            try
            {
                _sceneManager.StartTransformation();
                var historyBuilder = HistoryCommandBuilder.Current;
                historyBuilder.OpenContainer();
                try
                {
                    historyBuilder.MovePivotPoint(objLocalTransforms);
                    historyBuilder.TransformObjects(objLocalPivotTransformDeltas);
                }
                finally
                {
                    historyBuilder.CloseContainer(null, true, true);
                }
            }
            finally
            {
                _sceneManager.EndTransformation();
            }
        }
    }
}
