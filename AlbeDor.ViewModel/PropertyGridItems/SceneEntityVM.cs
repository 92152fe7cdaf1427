/*
 * Exposes an LCSceneEntity to a property grid. The properties here are what the grid reads and
 * writes, and the layout methods return ControlDescription lists that bind controls to those
 * properties by name. Scale-in-units, measurement units and extrusion are written straight to the
 * model. User scale, normalize and, outside adding mode, Illuminable go through
 * HistoryCommandBuilder.Current. Scale and illuminable events from the model come back as
 * property-change notifications; the constructor subscribes to them and Dispose removes them.
 * Building either adding layout switches the Illuminable setter to write to nested scene entities
 * directly.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Mathematics;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.Model.Entities;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System.ComponentModel;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    using Rooms = AlbeDor.Model.Rooms.Rooms;
    public class SceneEntityVM<T> : SceneObjectVM<T> where T : LCSceneEntity
    {
        /// <summary>
        /// Raised only from the Extrusion setter, and only when it stores a different value.
        /// </summary>
        public event EventHandler? ExtrusionChanged;

        /// <summary>
        /// Selects the Illuminable setter path. Either adding layout method sets it to true, and
        /// after construction no code in this class sets it back to false.
        /// </summary>
        bool _isAdding = false;

        public SceneEntityVM(T model, SceneManager sceneManager, IRoomManager roomManager, IColorsMap colorsMap, IInteractionService interactionService) : base(model, sceneManager, roomManager, colorsMap, interactionService)
        {
            _isAdding = false;
            // Both subscriptions are removed in Dispose; an undisposed view model stays referenced
            // by the model's events.
            model.IlluminableChanged += Model_IlluminableChanged;
            Model.ScaleChanged += Model_ScaleChanged;
        }

        #region properties

        /// <summary>
        /// Read from the model on every access. It has no notification of its own, so code that
        /// changes scale or units raises it explicitly.
        /// </summary>
        public Vector3 Size=>Model.GetSize();

        public Vector3 UserScale
        {
            get { return Model.UserScale; }
            // Nothing is stored here; the grid sees the new value only when Model_ScaleChanged
            // runs.
            set { HistoryCommandBuilder.Current.ChangeScale(Model, value); }
        }

        public float ScaleInt
        {
            // Only the X axis is read. It is divided by the unit factor and rounded, so with a
            // factor of 0.01 an OriginalScale.X of 0.05 shows as 5.
            get { return (float)Math.Round(Model.OriginalScale.X / AlbeDor.Model.Helper.UnitsToDouble[Model.MeasurementUnits], ScaleRoundDigits); }
            set
            {
                // Zero, negatives and anything below 0.001 become 0.001. For example, entering 0
                // with a factor of 0.01 stores 0.00001.
                var val = LCMath.Clamped(value, 0.001f, float.MaxValue);
                // Writes the same value to all three axes, replacing any per-axis difference, and
                // bypasses HistoryCommandBuilder.
                Model.OriginalScale = new Vector3((float)(val * AlbeDor.Model.Helper.UnitsToDouble[Model.MeasurementUnits]));
            }
        }

        public MeasureUnits MeasurementUnits
        {
            get
            { return Model.MeasurementUnits; }
            set
            {
                // RecalculateScale runs before the assignment so it still receives the old unit;
                // swapping these lines would pass the new unit twice.
                Model.RecalculateScale(Model.MeasurementUnits, value);
                Model.MeasurementUnits = value;
                // Size is re-announced so the read-only size field rereads the model after the
                // recalculation.
                NotifyPropertyChanged(nameof(Size));
            }
        }

        public float Extrusion
        {
            get
            {
                return Model.Extrusion;
            }
            set
            {
                // Any difference counts as a change. Setting the same value again neither writes
                // the model nor raises ExtrusionChanged.
                if (Math.Abs(Model.Extrusion - value) > 0)
                {
                    Model.Extrusion = value;
                    ExtrusionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool Illuminable
        {
            get { return Model.Illuminable; }
            set
            {
                // In adding mode the value is set directly on each LCSceneEntity from
                // Model.GetAllLCObjects, with no history command. Otherwise Model is handed to
                // ChangeIlluminable.
                if (_isAdding)
                    Model.GetAllLCObjects<LCSceneEntity>().ForEach(x => x.Illuminable = value);
                else
                    HistoryCommandBuilder.Current.ChangeIlluminable(Model, value);
            }
        }

        /// <summary>
        /// These three counts are plain auto-properties with no change notification. A value set
        /// after the grid has read them is not re-announced.
        /// </summary>
        public int MeshesCount { get; set; } = 0;
        public int FacesCount { get; set; } = 0;
        public int TexturesCount { get; set; } = 0;

        #endregion

        /// <summary>
        /// One scale change affects the unit scale, the user scale and the size, so all three are
        /// raised together.
        /// </summary>
        private void Model_ScaleChanged(object? sender, EventArgs e)
        {
            NotifyPropertiesChanged(nameof(ScaleInt), nameof(UserScale), nameof(Size));
        }
        #region ResetScale

        /// <summary>
        /// Gives the normalize button a property name to bind; clicking runs the Action set in
        /// GetStandardPropertyColl.
        /// </summary>
        public string ResetScale => Resources.Normalize;

        #endregion

        /// <summary>
        /// Removes the constructor's two handlers before the base class disposes.
        /// </summary>
        public override void Dispose()
        {
            Model.IlluminableChanged -= Model_IlluminableChanged;
            Model.ScaleChanged -= Model_ScaleChanged;
            base.Dispose();
        }

        /// <summary>
        /// AddingDXF gets a list built entirely in GetAddingDxfPropertyColl, with none of the base
        /// entries. Every other type defers to the base map.
        /// </summary>
        protected override List<ControlDescription> VisualAppearenceMap(VisualAppearenceTypes type)
        {
            if (type == VisualAppearenceTypes.AddingDXF)
                return GetAddingDxfPropertyColl();

            return base.VisualAppearenceMap(type);
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            // Scale editing requires a visible, unlocked entity in the scene room with no lamps
            // beneath it. The scale field and the normalize button share this one result.
            bool isScaleEnabled = IsScaleEnabled();
            bool isIlluminableEnabled = RoomManager.CurrentRoomType == Rooms.Scene;

            // The base entries come first. Scale, normalize, size, pivot and illuminable are
            // appended after them in that order.
            List<ControlDescription> propertyGridControlDescriptionCollection = base.GetStandardPropertyColl();
            propertyGridControlDescriptionCollection.Add(new ControlDescription()
            {
                PropertyName = nameof(UserScale),
                DisplayName = Resources.Scale,
                Category = Resources.General,
                Control = ControlEnum.Vector3Single,
                IsEnabled = isScaleEnabled
            });
            propertyGridControlDescriptionCollection.Add(new ControlDescription()
            {
                PropertyName = nameof(ResetScale),
                Category = Resources.General,
                Control = ControlEnum.StandaloneButton,
                Action = () => HistoryCommandBuilder.Current.NormalizeScale(Model),
                ActionTitle = Resources.Normalize,
                IsEnabled = isScaleEnabled
            });
            // Always read-only in this layout; the g2 mask shows two significant digits.
            propertyGridControlDescriptionCollection.Add(new ControlDescription()
            {
                PropertyName = nameof(Size),
                DisplayName = Resources.Size,
                Control = ControlEnum.Vector3Single,
                Mask = "g2",
                MaskType = MaskEnum.Numeric,
                IsEnabled = false,
                Category = Resources.General
            });

            // The pivot control is shown only in the scene room, which is the same condition that
            // enables the Illuminable checkbox.
            if (isIlluminableEnabled)
                propertyGridControlDescriptionCollection.Add(PivotControlDescription);

            // Always added, but the checkbox is disabled outside the scene room.
            propertyGridControlDescriptionCollection.Add(new ControlDescription()
            {
                PropertyName = nameof(Illuminable),
                DisplayName = Resources.Illuminable,
                Control = ControlEnum.CheckBox,
                Category = Resources.General,
                IsEnabled = isIlluminableEnabled
            });
            return propertyGridControlDescriptionCollection;
        }

        protected override List<ControlDescription> GetAddingPropertyColl()
        {
            // Set before the base list is built, so from now on the Illuminable checkbox writes to
            // nested entities directly.
            _isAdding = true;
            List<ControlDescription> propertyGridControlDescriptionCollection = base.GetAddingPropertyColl();
            propertyGridControlDescriptionCollection.AddRange(new ControlDescription[]
            {
              new ControlDescription()
              {
                // While adding, scale is edited as one number in the chosen units through
                // ScaleInt, not as the per-axis UserScale.
                PropertyName = nameof(ScaleInt),
                DisplayName = Resources.Scale,
                Control = ControlEnum.TextEditorWithMask,
                Mask = "g" + 3,
                MaskType = MaskEnum.Numeric,
                Category = Resources.General
              },
              new ControlDescription()
              {
                PropertyName = nameof(MeasurementUnits),
                DisplayName = Resources.InterpretUnitsAs,
                Control = ControlEnum.ComboBoxEnum,
                ItemSource = AlbeDor.Global.Helper.GetEnumValues<MeasureUnits>(),
                Category = Resources.General
              },
              new ControlDescription()
              {
                PropertyName = nameof(Size),
                DisplayName = Resources.Size_m,
                Control = ControlEnum.Vector3Single,
                Mask = "g" + 2,
                MaskType = MaskEnum.Numeric,
                IsEnabled = false,
                Category = Resources.General
              },
              new ControlDescription()
              {
                PropertyName = nameof(Illuminable),
                DisplayName = Resources.Illuminable,
                Control = ControlEnum.CheckBox,
                Category = Resources.General
              },
              new ControlDescription()
              {
                PropertyName = nameof(MeshesCount),
                DisplayName = Resources.MeshesCount,
                Control = ControlEnum.TextEditorWithMask,
                Mask = "g" + 2,
                MaskType = MaskEnum.Numeric,
                IsEnabled = false,
                Category = Resources.Description
              },
              new ControlDescription()
              {
                PropertyName = nameof(FacesCount),
                DisplayName = Resources.FacesCount,
                Control = ControlEnum.TextEditorWithMask,
                Mask = "g" + 2,
                MaskType = MaskEnum.Numeric,
                IsEnabled = false,
                Category = Resources.Description
              },
              new ControlDescription()
              {
                PropertyName = nameof(TexturesCount),
                DisplayName = Resources.TexturesCount,
                Control = ControlEnum.TextEditorWithMask,
                Mask = "g" + 2,
                MaskType = MaskEnum.Numeric,
                IsEnabled = false,
                Category = Resources.Description
              }
            });
            return propertyGridControlDescriptionCollection;
        }

        /// <summary>
        /// Keeps the checkbox in step whenever the model reports an Illuminable change.
        /// </summary>
        void Model_IlluminableChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Illuminable));
        }

        /// <summary>
        /// Also turns on adding mode, but returns only scale, units, size and extrusion, with no
        /// Illuminable, counts or base entries.
        /// </summary>
        List<ControlDescription> GetAddingDxfPropertyColl()
        {
            _isAdding = true;
            return new List<ControlDescription>() {
                new ControlDescription()
                {
                  PropertyName = nameof(ScaleInt),
                  DisplayName = Resources.Scale,
                  Control = ControlEnum.TextEditorWithMask,
                  Mask = "g" + 3,
                  MaskType = MaskEnum.Numeric,
                  Category = Resources.General
                },
                new ControlDescription()
                {
                    PropertyName = nameof(MeasurementUnits),
                    DisplayName = Resources.InterpretUnitsAs,
                    Control = ControlEnum.ComboBoxEnum,
                    ItemSource = AlbeDor.Global.Helper.GetEnumValues<MeasureUnits>(),
                    Category = Resources.General
                },
                new ControlDescription()
                {
                    PropertyName = nameof(Size),
                    DisplayName = Resources.Size_m,
                    Control = ControlEnum.Vector3Single,
                    Mask = "g" + 2,
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = false,
                    Category = Resources.General
                },
                new ControlDescription()
                {
                    PropertyName = nameof(Extrusion),
                    DisplayName = Resources.Extrusion,
                    Control = ControlEnum.TextEditorWithMask,
                    Mask = "g" + 2,
                    MaskType = MaskEnum.Numeric,
                    Category = Resources.General
                }
            };
        }

        /// <summary>
        /// The visibility and lock test runs first. The lamp search over all children runs last,
        /// and only after the room check has passed.
        /// </summary>
        bool IsScaleEnabled()
        {
            if (!(Model.IsVisible && !Model.IsLocked))
                return false;

            return RoomManager.CurrentRoomType == Rooms.Scene
                && !Model.GetAllChildren<LCLamp>().Any();
        }
    }
}
