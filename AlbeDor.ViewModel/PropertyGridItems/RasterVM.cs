/*
 * Connects a raster model to a property grid, covering its name, its manual-set flag and its width
 * and height. Each edit takes one of two paths. If the model is the raster manager's temporary
 * raster, the value is written straight to the model. Otherwise the edit goes through a
 * HistoryCommandBuilder command. Displayed width and height swap when the raster angle is 90 or
 * 270. The adding-mode list lets users edit these values, while the standard list shows them
 * read-only. Subscriptions made in the constructor are removed in Dispose.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.CommandBuilder.Commands;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Linq.Enumerable;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    public class RasterVM<T> : TreeVM<T> where T : Raster
    {
        /// <summary>
        /// Used only to tell whether this model is the temporary raster, which picks the
        /// direct-write path.
        /// </summary>
        private readonly RasterManager _rasterManager;

        public RasterVM(T model, RasterManager rasterManager) :base(model)
        {
            // A null manager fails at construction rather than on the first edit.
            _rasterManager = rasterManager ?? throw new ArgumentNullException(nameof(rasterManager));
            model.DimensionChanged += UpdateDimension;
            // Rotation raises the same handler as a dimension change because rotating can swap
            // which stored size appears as width.
            model.RotationChanged += UpdateDimension;
            model.ManualSetChanged += OnManualSetChanged;
        }

        public override string Name 
        { 
            get => Model.Name; 
            set => SetName(value); 
        }
      
        public int DimensionX
        {
            // Shows the rotated width. At 90 or 270 degrees this is the stored height.
            get => Model.RotatedWidth;
            set
            {
                // Maps the shown width back to the stored axis. For example, at angle 90 an entry
                // of 60 sets DimensionY. At 0 or 180 it sets DimensionX.
                if (Model.Angle == 90 || Model.Angle == 270)
                    SetDimensionY(value);
                else
                    SetDimensionX(value);
            }
        }

        public int DimensionY
        {
            get => Model.RotatedHeight;
            set
            {
                // Mirrors DimensionX: at 90 or 270 the shown height is the stored width.
                if (Model.Angle == 90 || Model.Angle == 270)
                    SetDimensionX(value);
                else
                    SetDimensionY(value);
            }
        }

        public bool ManualSet
        {
            get => Model.ManualSet;
            // Routes through SetManualSet so a non-temporary raster records the change in history.
            set => SetManualSet(value);
        }

        public override void Dispose()
        {
            Model.DimensionChanged -= UpdateDimension;
            Model.RotationChanged -= UpdateDimension;
            Model.ManualSetChanged -= OnManualSetChanged;
            base.Dispose();
        }

        /// <summary>
        /// Rows for the adding mode. The dimension rows are enabled only if ManualSet was true when
        /// this list was built.
        /// </summary>
        protected override List<ControlDescription> GetAddingPropertyColl()
        {
            var list = base.GetAddingPropertyColl();
            list.AddRange(new ControlDescription[]
            {
                new ControlDescription()
                {
                    PropertyName = nameof(Name),
                    DisplayName = Resources.Name,
                    Control = ControlEnum.TextEdit,
                    Category = Resources.General
                },
                new ControlDescription()
                {
                    PropertyName = nameof(ManualSet),
                    DisplayName = Resources.ManualSet,
                    Control = ControlEnum.CheckBox,
                    Category = Resources.General
                },
                new ControlDescription()
                {
                    PropertyName = nameof(DimensionX),
                    DisplayName = Resources.Width,
                    Control = ControlEnum.TextEditorWithMask,
                    Category = Resources.General,
                    Mask = "g0",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = ManualSet
                },
                new ControlDescription()
                {
                    PropertyName = nameof(DimensionY),
                    DisplayName = Resources.Height,
                    Control = ControlEnum.TextEditorWithMask,
                    Category = Resources.General,
                    Mask = "g0",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = ManualSet
                },
            });
            return list;
        }

        /// <summary>
        /// For an existing raster, the flag and both dimensions are shown under General with
        /// IsEnabled false.
        /// </summary>
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            var list = base.GetStandardPropertyColl();
            list.AddRange(new ControlDescription[]
            {
                new ControlDescription()
                {
                    PropertyName = nameof(ManualSet),
                    DisplayName = Resources.ManualSet,
                    Control = ControlEnum.CheckBox,
                    Category = Resources.General,
                    IsEnabled = false
                },
                new ControlDescription()
                {
                    PropertyName = nameof(DimensionX),
                    DisplayName = Resources.Width,
                    Control = ControlEnum.TextEditorWithMask,
                    Category = Resources.General,
                    Mask = "g0",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = false
                },
                new ControlDescription()
                {
                    PropertyName = nameof(DimensionY),
                    DisplayName = Resources.Height,
                    Control = ControlEnum.TextEditorWithMask,
                    Category = Resources.General,
                    Mask = "g0",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = false
                },
            });
            return list;
        }

        /// <summary>
        /// Raises both names because a rotation between 0 and 90 changes what each one returns.
        /// </summary>
        private void UpdateDimension(object sender, EventArgs e)
        {
            NotifyPropertiesChanged(nameof(DimensionX), nameof(DimensionY));
        }

        private void OnManualSetChanged(object sender, EventArgs e) => DoRefresh();

        private void SetDimensionX(int dimXNewValue)
        {
            // A temporary raster is changed directly on the model, so no history command is built
            // for it.
            if (IsTempRaster())
            {
                Model.DimensionX = dimXNewValue;
                return;
            }
            // The other dimension is passed as the model's own value, and an empty projection
            // list is sent, so projections are not carried over by a dimension change.
            HistoryCommandBuilder.Current.ChangeRaster(Model, dimXNewValue, Model.DimensionY, new List<LampProjection>(), ManualSet, RasterChanges.Default);
        }

        private void SetDimensionY(int dimYNewValue)
        {
            if (IsTempRaster())
            {
                Model.DimensionY = dimYNewValue;
                return;
            }
            // Keeps the stored width and, like SetDimensionX, sends an empty projection list.
            HistoryCommandBuilder.Current.ChangeRaster(Model, Model.DimensionX, dimYNewValue, new List<LampProjection>(), ManualSet, RasterChanges.Default);
        }

        private void SetManualSet(bool value)
        {
            if (IsTempRaster())
            {
                Model.ManualSet = value;
                return;
            }
            // Unlike the dimension setters, this one copies the current projection mapping into a
            // new list, so projections are kept when only the flag changes.
            HistoryCommandBuilder.Current.ChangeRaster(Model, Model.DimensionX, Model.DimensionY, Model.ProjectionMapping.ToList(), value, RasterChanges.Default);
        }

        private void SetName(string value)
        {
            if (IsTempRaster())
            {
                Model.Name = value;
                return;
            }
            // Goes through a history command for any raster other than the temporary one.
            HistoryCommandBuilder.Current.ChangeName(Model, value);
        }

        private bool IsTempRaster()
        {
            // True only while the manager's TempRaster is this view model's model.
            return _rasterManager.TempRaster == Model;
        }
    }
}
