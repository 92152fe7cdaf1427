/*
 * Base view model for playable entities that shows their dimming level and their rise, fade and
 * duration times in seconds, while the model keeps times as thousandths of a second (seconds times
 * 1000). Model events for these four values are subscribed in the constructor and turned into
 * property-change notices, and Dispose removes the same four handlers. Setters convert seconds
 * back to model units and route every change through HistoryCommandBuilder.Current, adjusting rise
 * or fade so that together they fit in the duration when one of them is edited. Duration edits are
 * rounded here and passed to the abstract SetDuration(long) that each subclass implements.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder;
using Res = AlbeDor.UI.Strings.Resources;
using Helper = AlbeDor.Global.Helper;

namespace AlbeDor.ViewModel.PropertyGridItems.Base
{
    public abstract class EntityToPlayVM<T> : TreeVM<T> where T : PlayingEntity
    {
        /// <summary>
        /// Number of decimals for the seconds shown in the grid and for the rounding in the
        /// getters.
        /// </summary>
        protected const int _decimalDigits = 1;

        public EntityToPlayVM(T model) : base(model)
        {
            // Each handler only raises a property-change notice for the matching view model
            // property, so changes made through commands reach the grid.
            model.TotalTicksChanged += Model_DurationChanged;
            model.FadeTimeChanged += OnFadeTimeChanged;
            model.RiseTimeChanged += OnRiseTimeChanged;
            Model.DimmingLevelChanged += DimmingLevelChanged;
        }

        /// <summary>
        /// False here, which disables the Duration row; EffectVM overrides it to true.
        /// </summary>
        protected virtual bool CanChangeDuration => false;

        public float DimmingLevel
        {
            get => Model.DimmingLevel;
            set => SetDimmingLevel(value);
        }

        public float RiseTime
        {
            // A model value of 2345 gives 2.345 seconds, rounded to one decimal: 2.3.
            get => (float)Math.Round(Model.RiseTime / 1000f, _decimalDigits);
            set => SetRiseTime(value);
        }

        public float FadeTime
        {
            get => (float)Math.Round(Model.FadeTime / 1000f, _decimalDigits);
            set => SetFadeTime(value);
        }

        public float Duration
        {
            get => (float)Math.Round(Model.TotalTicks / 1000f, _decimalDigits);
            // Calls the private float overload, which rounds the value and then forwards it to the
            // abstract long overload.
            set => SetDuration(value);
        }

        public override void Dispose()
        {
            base.Dispose();
            Model.TotalTicksChanged -= Model_DurationChanged;
            Model.FadeTimeChanged -= OnFadeTimeChanged;
            Model.RiseTimeChanged -= OnRiseTimeChanged;
            Model.DimmingLevelChanged -= DimmingLevelChanged;
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            var propertyColl = base.GetStandardPropertyColl();

            propertyColl.Add(new ControlDescription
            {
                PropertyName = nameof(Duration),
                DisplayName = UI.Strings.Resources.Duration_s,
                Control = ControlEnum.TextEditorWithMask,
                Mask = $"{Helper.FormatGeneral}{_decimalDigits}",
                MaskType = MaskEnum.Numeric,
                Category = UI.Strings.Resources.General,
                IsEnabled = CanChangeDuration
            });

            // Taken after the Duration row is added; the rise and fade sliders get it as their
            // maximum, which stays fixed until the map is built again.
            float maxDuration = Duration;

            var propDimmingLevel = new ControlDescription
            {
                PropertyName = nameof(DimmingLevel),
                DisplayName = Res.Dimming,
                Control = ControlEnum.Slider,
                Minimum = 0,
                Maximum = 1,
                TickFrequency = 0.01f,
                Mask = $"{Helper.FormatGeneral}2",
                Category = Res.General
            };
            var propRiseTime = new ControlDescription
            {
                PropertyName = nameof(RiseTime),
                DisplayName = Res.Rise_sec,
                Control = ControlEnum.Slider,
                Minimum = 0,
                Maximum = maxDuration,
                TickFrequency = 0.1f,
                Mask = $"{Helper.FormatGeneral}{_decimalDigits}",
                Category = Res.General
            };
            var propFadeTime = new ControlDescription
            {
                PropertyName = nameof(FadeTime),
                DisplayName = Res.Fade_sec,
                Control = ControlEnum.Slider,
                Minimum = 0,
                Maximum = maxDuration,
                TickFrequency = 0.1f,
                Mask = $"{Helper.FormatGeneral}{_decimalDigits}",
                Category = Res.General
            };

            propertyColl.Add(propDimmingLevel);
            propertyColl.Add(propRiseTime);
            propertyColl.Add(propFadeTime);

            return propertyColl;
        }


        private void SetDimmingLevel(float level)
        {
            HistoryCommandBuilder.Current.ChangePlayingEntityDimmingLevel(Model, level);
        }

        private void SetRiseTime(float newValue)
        {
            // Seconds to model units, truncated toward zero: 1.25 becomes 1250.
            long riseTime = (long)(newValue * 1000f);
            long duration = Model.TotalTicks;
            riseTime = Math.Min(riseTime, duration);
            // Keeps rise plus fade within the duration by shortening fade. For example, with
            // duration 5000, fade 3000 and new rise 4000, fade becomes 1000. A rise longer than
            // the duration is cut to the duration.
            if (duration < riseTime + Model.FadeTime)
            {
                long fadeTime = duration - riseTime;
                HistoryCommandBuilder.Current.ChangePlayingEntityFadeTime(Model, fadeTime);
            }
            HistoryCommandBuilder.Current.ChangePlayingEntityRiseTime(Model, riseTime);
        }

        private void SetFadeTime(float newValue)
        {
            long fadeTime = (long)(newValue * 1000f);
            long duration = Model.TotalTicks;
            fadeTime = Math.Min(fadeTime, duration);
            // Mirror of SetRiseTime: with duration 5000, rise 3000 and new fade 4000, rise becomes
            // 1000 before the fade is set.
            if (duration < fadeTime + Model.RiseTime)
            {
                long riseTime = duration - fadeTime;
                HistoryCommandBuilder.Current.ChangePlayingEntityRiseTime(Model, riseTime);
            }
            HistoryCommandBuilder.Current.ChangePlayingEntityFadeTime(Model, fadeTime);
        }

        private void DimmingLevelChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(DimmingLevel));
        }

        private void OnRiseTimeChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(RiseTime));
        }

        private void OnFadeTimeChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(FadeTime));
        }


        private void SetDuration(float value)
        {
            // Rounds down to a multiple of 100 with a floor of 100: 1.25 gives 1250, then 1200,
            // and 0.05 gives 50, then 0, then 100.
            long duration = (long)(value * 1000f);
            duration -= duration % 100;
            duration = Math.Max(duration, 100);

            // The abstract overload is called only when the rounded value differs from the model's
            // TotalTicks.
            if (Math.Abs(duration - Model.TotalTicks) > 0)
            {
                SetDuration(duration);
            }
        }

        /// <summary>
        /// Implemented by subclasses to apply an already rounded duration in model units.
        /// </summary>
        protected abstract void SetDuration(long value);

        private void Model_DurationChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Duration));
        }


    }


}
