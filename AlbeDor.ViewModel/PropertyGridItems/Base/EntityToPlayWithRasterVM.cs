/*
 * Adds raster selection to playable entities that carry a raster, with a shared EmptyRaster object
 * that represents having none. The combo box lists EmptyRaster first and then the rasters passed
 * to the constructor, and SelectedRaster maps a null model raster to EmptyRaster and back. When
 * the entity is set to use its parent's raster, the raster found up the parent chain is copied
 * into it in the same command group. Raster and flag changes from the model raise Refresh, because
 * the combo box's enabled state is fixed when the rows are built.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Global;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using Res = AlbeDor.UI.Strings.Resources;

namespace AlbeDor.ViewModel.PropertyGridItems.Base
{
    public class EmptyRaster : Raster
    {
        private static EmptyRaster _instance;
        private EmptyRaster()
        { }

        public static EmptyRaster Instance()
        {
            // Created on the first call and reused afterwards, so every caller gets the same
            // object.
            return _instance ?? (_instance = new EmptyRaster());
        }

        public override string DisplayName => Res.EmptyRaster;
    }

    public abstract class EntityToPlayWithRasterVM<T> : EntityToPlayVM<T> where T : PlayingEntityWithRaster
    {
        protected readonly List<Raster> _rasters;

        public EntityToPlayWithRasterVM(T model, IEnumerable<Raster> rasters) : base(model)
        {
            // EmptyRaster always comes first so that having no raster can be picked in the combo
            // box.
            _rasters = new List<Raster> { EmptyRaster.Instance() };
            _rasters.AddRange(rasters);
            model.RasterChanged += OnRasterChanged;
            model.UseParentRasterChanged += OnRasterChanged;
        }


        public Raster SelectedRaster
        {
            get => Model.Raster ?? EmptyRaster.Instance();
            set => SetRaster(value);
        }

        public bool UseParentRaster
        {
            get => Model.UseParentRaster;
            set => SetUseParentRaster(value);
        }

        public bool IsEnabled
        {
            get => Model.IsEnabled;
            set
            {
                if (Model.IsEnabled == value)
                {
                    return;
                }
                HistoryCommandBuilder.Current.ChangeIsEnabledPlayingEntity(Model, value);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            Model.RasterChanged -= OnRasterChanged;
            Model.UseParentRasterChanged -= OnRasterChanged;
            _rasters.Clear();
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            List<ControlDescription> propertyColl = base.GetStandardPropertyColl();

            bool rasterUsed = Model.UseParentRaster;
            propertyColl.AddRange(
            [
                new ControlDescription
                {
                    PropertyName = nameof(UseParentRaster),
                    DisplayName = Res.UseParentRaster,
                    Control = ControlEnum.CheckBox,
                    Category = UI.Strings.Resources.General
                },
                new ControlDescription
                {
                    PropertyName = nameof(SelectedRaster),
                    DisplayName = Res.Entity_Raster,
                    Control = ControlEnum.EntitiesComboBox,
                    ItemSource = _rasters,
                    Category = UI.Strings.Resources.General,
                    IsEnabled = !UseParentRaster,
                }
            ]);

            return propertyColl;
        }

        private void OnRasterChanged(object sender, EventArgs e)
        {
            DoRefresh();
        }

        private void SetUseParentRaster(bool value)
        {
            if (value != Model.UseParentRaster)
            {
                // The flag change and, when turning the flag on, the parent's raster are issued
                // between OpenContainer and CloseContainer as one group; turning the flag off
                // keeps the current raster.
                HistoryCommandBuilder.Current.OpenContainer();
                HistoryCommandBuilder.Current.ChangeFlagUseParentRaster(Model, value);
                if (value)
                {
                    HistoryCommandBuilder.Current.ChangeSelectedRaster(Model, GetParentRaster());
                }
                HistoryCommandBuilder.Current.CloseContainer();
            }
        }

        /// <summary>
        /// Walks up the parents past every entity that itself uses its parent's raster. For Model
        /// under A (uses parent raster) under B (own raster R), it returns R; a parent of any other
        /// type, including null, ends the walk with null.
        /// </summary>
        private Raster GetParentRaster()
        {
            var parent = Model.Parent;
            while (true)
            {
                switch (parent)
                {
                    case PlayingEntityWithRaster pe when pe.UseParentRaster:
                        parent = pe.Parent;
                        break;
                    case PlayingEntityWithRaster pe:
                        return pe.Raster;
                    default:
                        return null;
                }
            }
        }

        private void SetRaster(Raster raster)
        {
            // EmptyRaster in the combo box means no raster, so it is stored as null, and nothing
            // is issued if the model already has none.
            if (raster == EmptyRaster.Instance())
            {
                if (Model.Raster == null)
                {
                    return;
                }
                HistoryCommandBuilder.Current.ChangeSelectedRaster(Model, null);
                return;
            }
            if (Model.Raster == raster)
            {
                return;
            }
            HistoryCommandBuilder.Current.ChangeSelectedRaster(Model, raster);
        }
    }
}
