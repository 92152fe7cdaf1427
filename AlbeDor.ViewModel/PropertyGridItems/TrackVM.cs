/*
 * Property-grid view model for a track that adds an opacity slider. Reads come straight from the
 * model, while writes go to the history command builder instead of being set on the model
 * directly. The view raises a change for Opacity only when the model fires OpacityChanged, and
 * SetDuration is overridden as empty, so duration edits have no effect.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    public class TrackVM<T> : EntityToPlayWithRasterVM<T> where T : Track
    {
        public TrackVM(T model, IEnumerable<Raster> rasters) : base(model, rasters)
        {
            model.OpacityChanged += ModelOpacityChanged;                
        } 

        public override void Dispose()
        {
            base.Dispose();
            Model.OpacityChanged -= ModelOpacityChanged;
        }

        private void ModelOpacityChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Opacity));
        }

        public float Opacity
        {
            get { return Model.Opacity; }
            // The setter raises no PropertyChanged itself; the displayed value updates through the
            // model's OpacityChanged event.
            set { SetOpacity(value); }
        }

        private void SetOpacity(float level)
        {
            HistoryCommandBuilder.Current.ChangeTrackOpacity(Model, level); ;
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            List<ControlDescription> baseProperties = base.GetStandardPropertyColl();
            ControlDescription opacity = new()
            {
                PropertyName = nameof(Opacity),
                DisplayName = Resources.Opacity,
                Control = ControlEnum.Slider,
                Minimum = 0,
                Maximum = 1,
                TickFrequency = 0.01f,
                Mask = "g2",
                Category = Resources.General
            };
            baseProperties.Add(opacity);
            return baseProperties;
        }

        protected override void SetDuration(long newValue)
        {
        }
    }


}
