/*
 * Base view model for effects that repeat a rise-and-fade cycle. It exposes the repeat count, the
 * per-cycle period, and the rise and fade times in seconds, while the model keeps those times in
 * milliseconds. Setters go through HistoryCommandBuilder.Current, and model change events come
 * back as property notifications; the constructor subscribes to them and Dispose removes them.
 * When setting rise or fade would make their sum exceed one period, the other one is shortened.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects
{
    public abstract class BaseCyclicEffectVM<T> : Base.EffectVM<T> where T : BaseCyclicEffect
    {
        protected BaseCyclicEffectVM(T model, IInteractionService interactionService) : base(model, interactionService)
        {
            model.RepeatChanged += OnRepeatChanged;
            model.CyclicFadeTimeChanged += Model_CyclicFadeTimeChanged;
            model.CyclicRiseTimeChanged += Model_CyclicRiseTimeChanged;
        }

        public int Repeat
        {
            get => Model.Repeat;
            set => SetRepeat(value);
        }

        /// <summary>
        /// Relies on Repeat staying at least 1, the minimum the grid's NumericUpDown allows.
        /// </summary>
        public string Period => (Duration / Repeat).ToString("0.00");

        /// <summary>
        /// Model milliseconds shown as seconds rounded to one decimal, e.g. 1340 reads as 1.3.
        /// </summary>
        public float CyclicRiseTime
        {
            get {
                return (float)Math.Round(Model.CyclicRiseTime / 1000f, 1);
            }

            set => SetCyclicRiseTime(value);
        }

        public float CyclicFadeTime
        {
            get {
                return (float)Math.Round(Model.CyclicFadeTime / 1000f, 1);
            }

            set => SetCyclicFadeTime(value);
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            var listResult = base.GetStandardPropertyColl();
            var lstOwnProps = GetOwnPropertyColl();
            listResult.AddRange(lstOwnProps);
            return listResult;
        }

        protected override List<ControlDescription> GetDialogPropertyColl()
        {
            var listResult = base.GetDialogPropertyColl();
            var lstOwnProps = GetOwnPropertyColl();
            listResult.AddRange(lstOwnProps);
            return listResult;
        }

        /// <summary>
        /// Repeat and its read-only Period text come first, then the rise and fade sliders stepped
        /// in tenths.
        /// </summary>
        private List<ControlDescription> GetOwnPropertyColl()
        {
            var ownPropertyDescriptions = new List<ControlDescription>
            {
                new ()
                {
                    PropertyName = nameof(Repeat),
                    DisplayName = Resources.Repeat,
                    Control = ControlEnum.NumericUpDown,
                    Minimum = 1,
                    Maximum = 1000000,
                    Mask = "g0",
                    TickFrequency= 1,
                    Category = Resources.General
                },
                new()
                {
                    PropertyName = nameof(Period),
                    DisplayName = Resources.Period,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = Resources.General
                },
            };

            // This per-cycle value, the same quotient Period shows, bounds both the rise and fade
            // sliders.
            var repeat = Duration / Repeat;

            ControlDescription riseDesc = new ControlDescription()
            {
                PropertyName = nameof(CyclicRiseTime),
                DisplayName = Resources.CycleRiseTime,
                Control = ControlEnum.Slider,
                Minimum = 0,
                Maximum = repeat,
                TickFrequency = 0.1f,
                Mask = "g1",
                Category = Resources.General,
            };

            ControlDescription fadeDesc = new ControlDescription()
            {
                PropertyName = nameof(CyclicFadeTime),
                DisplayName = Resources.CycleFadeTime,
                Control = ControlEnum.Slider,
                Minimum = 0,
                Maximum = repeat,
                TickFrequency = 0.1f,
                Mask = "g1",
                Category = Resources.General,
            };

            ownPropertyDescriptions.Add(riseDesc);
            ownPropertyDescriptions.Add(fadeDesc);

            return ownPropertyDescriptions;
        }

        private void OnRepeatChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Repeat));
            NotifyPropertyChanged(nameof(Period));
        }

        /// <summary>
        /// Notifies Period directly, in addition to the model's RepeatChanged handler doing so.
        /// </summary>
        private void SetRepeat(int newValue)
        {
            HistoryCommandBuilder.Current.ChangeCyclicEffectPeriod(Model, newValue);
            NotifyPropertyChanged(nameof(Period));
        }

        /// <summary>
        /// Seconds are truncated to whole milliseconds. If rise plus the current fade exceeds one
        /// period (TotalTicks / Repeat), fade is cut to the remainder and recorded before the rise.
        /// Example: TotalTicks 10000 and Repeat 4 give period 2500; rise 2.0 s is 2000, and with
        /// fade 800 the sum is 2800, so fade becomes 500.
        /// </summary>
        private void SetCyclicRiseTime(float newValue)
        {
            var newValueMs = (long)(newValue * 1000);

            var period = Model.TotalTicks / Repeat;

            if (period < newValueMs + Model.CyclicFadeTime)
            {
                var newFade = period - newValueMs;
                HistoryCommandBuilder.Current.ChangeCycleFadeTime(Model, newFade);
            }

            HistoryCommandBuilder.Current.ChangeCycleRiseTime(Model, newValueMs);
        }

        /// <summary>
        /// Mirror of SetCyclicRiseTime: an oversized fade shortens the rise to the rest of the
        /// period before the fade itself is recorded.
        /// </summary>
        private void SetCyclicFadeTime(float newValue)
        {
            var newValueMs = (long)(newValue * 1000);

            var period = Model.TotalTicks / Repeat;

            if(period < newValueMs + Model.CyclicRiseTime)
            {
                var newRise = period - newValueMs;
                HistoryCommandBuilder.Current.ChangeCycleRiseTime(Model, newRise);
            }

            HistoryCommandBuilder.Current.ChangeCycleFadeTime(Model, newValueMs);
        }

        private void Model_CyclicRiseTimeChanged(object? sender, EventArgs e)
        {
            NotifyPropertiesChanged(nameof(CyclicRiseTime));
        }

        private void Model_CyclicFadeTimeChanged(object? sender, EventArgs e)
        {
            NotifyPropertiesChanged(nameof(CyclicFadeTime));
        }

        public override void Dispose()
        {
            base.Dispose();
            Model.RepeatChanged -= OnRepeatChanged;
            Model.CyclicRiseTimeChanged -= Model_CyclicRiseTimeChanged;
            Model.CyclicFadeTimeChanged -= Model_CyclicFadeTimeChanged;
        }
    }
}
