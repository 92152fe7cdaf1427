/*
 * Adds colour settings to a cyclic flash effect's property grid entry: a background colour, a fill
 * colour and a random-colour flag. Both colours are wrapped in colour view models built up front.
 * Their ColorChanged events turn an edit into a ChangeFlashEffect call that carries the model's
 * rise time, fade time, repeat and other colour settings unchanged. When the model reports a new
 * colour, the matching wrapper is replaced and a notification is raised. A change of the random
 * flag refreshes the whole view instead.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects
{
    public class FlashEffectVM<T> : BaseCyclicEffectVM<T> where T : Flash
    {
        private readonly IInteractionService _interactionService;
        private CompositeColorVM _background;
        private CompositeColorVM _compColor;

        public FlashEffectVM(T model, IInteractionService interactionService) : base(model, interactionService)
        {
            _interactionService = interactionService;

            // Both wrappers exist from construction onward, so Dispose can unhook them without
            // null checks.
            _background = new CompositeColorVM(Model.BackgroundColor, _interactionService);
            _background.ColorChanged += Background_ColorChanged;

            _compColor = new CompositeColorVM(Model.CompColor, _interactionService);
            _compColor.ColorChanged += CompColor_ColorChanged;

            Model.BackgroundColorChanged += OnBackgroundColorChanged;
            Model.CompColorChanged += OnCompColorChanged;
            Model.IsRandomColorChanged += OnIsRandomColorChanged;
        }

        public bool IsRandomColor
        {
            get => Model.IsRandomColor;
            set => SetIsRandomColor(value);
        }

        public CompositeColorVM CompColor
        {
            get => _compColor;
            set { }
        }

        public CompositeColorVM BackgroundColor
        {
            get => _background;
            set { }
        }

        public override void Dispose()
        {
            base.Dispose();

            Model.BackgroundColorChanged -= OnBackgroundColorChanged;
            Model.CompColorChanged -= OnCompColorChanged;
            Model.IsRandomColorChanged -= OnIsRandomColorChanged;

            _background.ColorChanged -= Background_ColorChanged;
            _compColor.ColorChanged -= CompColor_ColorChanged;
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            // Set before the base builds the list, so the fill colour editor is disabled whenever
            // random colour is on.
            CompColor.IsEnabled = !IsRandomColor;

            var list = base.GetStandardPropertyColl();
            list.AddRange(GetOwnPropertyColl());

            return list;
        }

        protected override List<ControlDescription> GetDialogPropertyColl()
        {
            var list = base.GetDialogPropertyColl();
            list.AddRange(GetOwnPropertyColl());

            return list;
        }

        /// <summary>
        /// Returned as an array; List.AddRange accepts any sequence, so both the standard and
        /// dialog lists append these three entries after the base ones.
        /// </summary>
        private ControlDescription[] GetOwnPropertyColl() =>
            [
                new ControlDescription
                {
                    PropertyName = nameof(BackgroundColor),
                    DisplayName = Resources.BackgroundColor,
                    Control = ControlEnum.CompositeColorPopup,
                    Category = Resources.General
                },
                new ControlDescription
                {
                    PropertyName = nameof(IsRandomColor),
                    DisplayName = Resources.RandomColor,
                    Control = ControlEnum.CheckBox,
                    Category = Resources.General
                },
                new ControlDescription
                {
                    PropertyName = nameof(CompColor),
                    DisplayName = Resources.FillColor,
                    Control = ControlEnum.CompositeColorPopup,
                    Category = Resources.General
                },
            ];

        private void CompColor_ColorChanged(object sender, EventArgs e)
        {
            // The wrapper's Model holds the edited colour, which is sent as the new fill colour.
            // The wrapper itself is replaced later, when the model raises CompColorChanged.
            SetCompColor(_compColor.Model);
        }

        private void Background_ColorChanged(object sender, EventArgs e)
        {
            SetBackgroundColor(_background.Model);
        }

        private void OnBackgroundColorChanged(object sender, EventArgs e)
        {
            // The old wrapper is unhooked before it is replaced, so its later ColorChanged events
            // no longer send commands. The new wrapper holds the colour now in the model.
            _background.ColorChanged -= Background_ColorChanged;
            _background = new CompositeColorVM(Model.BackgroundColor, _interactionService);
            _background.ColorChanged += Background_ColorChanged;

            NotifyPropertyChanged(nameof(BackgroundColor));
        }

        private void OnCompColorChanged(object sender, EventArgs e)
        {
            _compColor.ColorChanged -= CompColor_ColorChanged;
            _compColor = new CompositeColorVM(Model.CompColor, _interactionService);
            _compColor.ColorChanged += CompColor_ColorChanged;

            NotifyPropertyChanged(nameof(CompColor));
        }

        private void OnIsRandomColorChanged(object sender, EventArgs e)
        {
            // The whole view is refreshed rather than one property being notified, because the
            // flag also decides whether the fill colour editor is enabled.
            DoRefresh();
        }

        private void SetIsRandomColor(bool newValue)
        {
            // Every field of the flash is passed, with only the flag replaced. Toggling random
            // colour keeps rise time, fade time, repeat and both colours exactly as the model
            // holds them.
            HistoryCommandBuilder.Current.ChangeFlashEffect(Model, Model.RiseTime, Model.FadeTime, Model.Repeat, newValue, Model.CompColor, Model.BackgroundColor);
        }

        private void SetBackgroundColor(CompositeColor newValue)
        {
            HistoryCommandBuilder.Current.ChangeFlashEffect(Model, Model.RiseTime, Model.FadeTime, Model.Repeat, Model.IsRandomColor, Model.CompColor, newValue);
        }

        private void SetCompColor(CompositeColor newValue)
        {
            HistoryCommandBuilder.Current.ChangeFlashEffect(Model, Model.RiseTime, Model.FadeTime, Model.Repeat, Model.IsRandomColor, newValue, Model.BackgroundColor);
        }
    }
}
