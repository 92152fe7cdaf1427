/*
 * Exposes an imported model's scale, measurement units and size, together with import-time
 * converter options, as rows of a property grid. Scale and units are read from and written to the
 * scene entity, while the preset, smoothing angle and normal flipping are read from and written to
 * the converter settings held by the ConverterSettingsVM passed in. When the entity raises
 * ScaleChanged, the grid is told that the scale and size rows changed. GetStandardPropertyColl
 * builds the row list from an empty list and does not take rows from the base class.
 */
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    public class AssimpPropertiesVM<T> : TreeVM<T> where T : LCSceneEntity
    {
        /// <summary>
        /// Owner of the converter settings that three of the properties read and write; these
        /// values live there, not on the entity.
        /// </summary>
        private ConverterSettingsVM _converterSettingsVm;

        public AssimpPropertiesVM(T model, ConverterSettingsVM converterSettingsVm) : base(model)
        {
            Model.ScaleChanged += Model_ScaleChanged;
            _converterSettingsVm = converterSettingsVm;
        }

        public PostConverterPresetTypes PostConverterPreset
        {
            get { return (PostConverterPresetTypes)_converterSettingsVm.Settings.PostConverterPreset.Value; }
            set
            {
                // The settings value is stored untyped, so it is cast to the enum before
                // comparing; an equal value raises no notification.
                if ((PostConverterPresetTypes)_converterSettingsVm.Settings.PostConverterPreset.Value != value)
                {
                    _converterSettingsVm.Settings.PostConverterPreset.Value = value;
                    NotifyPropertyChanged(nameof(PostConverterPreset));
                }
            }
        }

        public float NormalSmoothingAngle
        {
            get { return _converterSettingsVm.Settings.NormalSmoothingAngle.Value; }
            set
            {
                // Exact float comparison, so any slider move that changes the value raises a
                // notification.
                if (_converterSettingsVm.Settings.NormalSmoothingAngle.Value != value)
                {
                    _converterSettingsVm.Settings.NormalSmoothingAngle.Value = value;
                    NotifyPropertyChanged(nameof(NormalSmoothingAngle));
                }
            }
        }

        public bool FlipNormals
        {
            get { return _converterSettingsVm.Settings.FlipNormals; }
            set
            {
                if (_converterSettingsVm.Settings.FlipNormals.Value != value)
                {
                    _converterSettingsVm.Settings.FlipNormals.Value = value;
                    NotifyPropertyChanged(nameof(FlipNormals));
                }
            }
        }

        /// <summary>
        /// Read-only and computed on demand; it is refreshed through the ScaleChanged handler and
        /// the MeasurementUnits setter.
        /// </summary>
        public Vector3 Size
        {
            get
            {
                return Model.GetSize();
            }
        }
        /// <summary>
        /// Shows the X component of the original scale divided by the factor that UnitsToDouble
        /// gives for the current units, rounded to two decimals. For example, with a factor of 0.01
        /// and OriginalScale.X of 0.025, the grid shows 2.5.
        /// </summary>
        public float ScaleInt
        {
            get
            {
                return (float)Math.Round(Model.OriginalScale.X / AlbeDor.Model.Helper.UnitsToDouble[Model.MeasurementUnits], 2);
            }
            set
            {
                // The entered value is clamped to at least 0.001, so zero or negative input gives
                // a tiny but positive scale. It is then multiplied back by the unit factor and
                // applied to all three axes alike, since the single-argument Vector3 constructor
                // fills X, Y and Z.
                float scale = LCMath.Clamped(value, 0.001f, float.MaxValue);
                Model.OriginalScale = new Vector3((float)(scale * AlbeDor.Model.Helper.UnitsToDouble[Model.MeasurementUnits]));
            }
        }
        public CommonEntities.Enums.MeasureUnits MeasurementUnits
        {
            get { return Model.MeasurementUnits; }
            set
            {
                // RecalculateScale receives the old units, still stored on the model, and the new
                // ones, so it must run before the units are overwritten on the next line.
                Model.RecalculateScale(Model.MeasurementUnits, value);
                Model.MeasurementUnits = value;
                // Only Size is announced from here; any change to the scale row is expected to
                // arrive through ScaleChanged.
                NotifyPropertyChanged(nameof(Size));
            }
        }

        /// <summary>
        /// The three counts are plain auto-properties that raise no change notification, so values
        /// assigned after the grid has read them are not pushed to it.
        /// </summary>
        public int MeshesCount { get; set; }
        public int FacesCount { get; set; }
        public int TexturesCount { get; set; }

        public string ResetScale { get { return Resources.Normalize; } }

        /// <summary>
        /// Scale and size are announced together because size is derived from scale.
        /// </summary>
        private void Model_ScaleChanged(object sender, EventArgs e)
        {
            NotifyPropertiesChanged(nameof(ScaleInt), nameof(Size));
        }

        public override void Dispose()
        {
            // Unsubscribing lets the model's event stop calling this view model once it is
            // disposed.
            Model.ScaleChanged -= Model_ScaleChanged;
            base.Dispose();
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            var coll = new List<ControlDescription>();
            // Rows fall into three categories: General for scale, units and read-only size;
            // Description for the read-only counts; and Parameters for the converter options.
            coll.AddRange(new ControlDescription[]
            {
                new ControlDescription
                {
                    PropertyName = nameof(ScaleInt),
                    DisplayName = Resources.Scale,
                    Control = ControlEnum.TextEditorWithMask,
                    Mask = "g2",
                    MaskType = MaskEnum.Numeric,
                    Category = Resources.General,
                },
                new ControlDescription
                {
                    PropertyName = nameof(MeasurementUnits),
                    DisplayName = Resources.InterpretUnitsAs,
                    Control = ControlEnum.ComboBoxEnum,
                    ItemSource = Helper.GetEnumValues<CommonEntities.Enums.MeasureUnits>(),
                    Category = Resources.General,
                },
                new ControlDescription
                {
                    PropertyName = nameof(Size),
                    DisplayName = Resources.Size_m,
                    Control = ControlEnum.Vector3Single,
                    Mask = "g2",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = false,
                    Category = Resources.General,
                },
                new ControlDescription
                {
                    PropertyName = nameof(MeshesCount),
                    DisplayName = Resources.MeshesCount,
                    Control = ControlEnum.TextEditorWithMask,
                    Mask = "g2",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = false,
                    Category = Resources.Description,
                },
                new ControlDescription
                {
                    PropertyName = nameof(FacesCount),
                    DisplayName = Resources.FacesCount,
                    Control = ControlEnum.TextEditorWithMask,
                    Mask = "g2",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = false,
                    Category = Resources.Description,
                },
                new ControlDescription
                {
                    PropertyName = nameof(TexturesCount),
                    DisplayName = Resources.TexturesCount,
                    Control = ControlEnum.TextEditorWithMask,
                    Mask = "g2",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = false,
                    Category = Resources.Description,
                },
                new ControlDescription
                {
                    PropertyName = nameof(PostConverterPreset),
                    DisplayName = Resources.PostConverterPreset,
                    Control = ControlEnum.ComboBoxEnum,
                    ItemSource = Helper.GetEnumValues<PostConverterPresetTypes>(),
                    Category = Resources.Parameters,
                },
                new ControlDescription
                {
                    PropertyName = nameof(FlipNormals),
                    DisplayName = Resources.FlipNormals,
                    Control = ControlEnum.CheckBox,
                    IsEnabled = true,
                    Category = Resources.Parameters,
                },
                new ControlDescription
                {
                    PropertyName = nameof(NormalSmoothingAngle),
                    DisplayName = Resources.NormalSmoothingAngel,
                    Control = ControlEnum.Slider,
                    Maximum = 175,
                    Minimum = 0,
                    TickFrequency = 1,
                    Mask = "g1",
                    Category = Resources.Parameters,
                },
            });
            // The slider row above limits the smoothing angle to 0–175 in steps of 1.
            return coll;
        }
    }
}
