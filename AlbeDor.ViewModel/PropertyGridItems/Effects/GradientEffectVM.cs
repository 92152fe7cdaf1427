/*
 * View model that shows a gradient effect's settings in a property grid. Each property reads
 * straight from the model, and each write goes through
 * HistoryCommandBuilder.Current.ChangeGradientEffect, which receives all eight current gradient
 * values with only the edited one replaced. The constructor subscribes to the model's change
 * events and turns them into property-change notifications. Changes to fill style or the
 * random-angle flag call DoRefresh instead, because the control list built in GetOwnPropertyColl
 * depends on those two values. The color stack view model is created lazily and is dropped when
 * the model's palette no longer matches it. Dispose undoes every subscription.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects
{
    public class GradientEffectVM<T> : EffectVM<T> where T : Gradient
    {
        /// <summary>
        /// Created on first read of ColorStack and reset to null by OnColorStackChanged when it
        /// falls out of sync with the model's palette, so it may be null at any time.
        /// </summary>
        private ColorStackViewModel _colorStack;
        /// <summary>
        /// Kept so the lazily built ColorStackViewModel can receive the same interaction service
        /// the base class gets.
        /// </summary>
        private readonly IInteractionService _interactionService;

        public GradientEffectVM(T model, IInteractionService interactionService) : base(model, interactionService)
        {
            _interactionService = interactionService;

            // Every subscription here has a matching removal in Dispose; a handler left attached
            // would keep this view model reachable from the model and fire on a disposed object.
            model.AngleChanged += OnAngleChanged;
            model.ColorStackChanged += OnColorStackChanged;
            model.DirectionChanged += OnDirectionChanged;
            model.FillStyleChanged += OnFillStyleChanged;
            model.IsRandomAngleChanged += OnIsRandomAngleChanged;
            model.RotationChanged += OnRotationChanged;
            model.SpeedChanged += OnSpeedChanged;
            model.ScaleChanged += OnScaleChanged;
        }

        /// <summary>
        /// The setter does not write the model; the getter shows the new value only once the
        /// command has changed the model.
        /// </summary>
        public Model.Entities.Playing.Effects.Enums.FillStyles FillStyle
        {
            get => Model.FillStyle; set => SetFillStyle(value);
        }
        public Model.Entities.Playing.Effects.Enums.InOutDirection Direction
        {
            get => Model.Direction; set => SetDirection(value);
        }
        public Model.Entities.Playing.Effects.Enums.Rotation Rotation
        {
            get => Model.Rotation; set => SetRotation(value);
        }
        
        /// <summary>
        /// The empty setter ignores assignments; edits made inside the stack come back through its
        /// ColorStackChanged event to SetColorStack.
        /// </summary>
        public ColorStackViewModel ColorStack
        {
            get
            {
                if (_colorStack == null)
                {
                    // Wraps the model's current ColorsPalette, so the stack reflects the palette
                    // as it was when first read or rebuilt.
                    _colorStack = new ColorStackViewModel(new Model.Utils.Collections.CompositeColorList(Model.ColorsPalette), _interactionService);
                    _colorStack.ColorStackChanged += SetColorStack;
                }
                return _colorStack;
            }
            set { }
        }

        public int Angle
        {
            get => Model.Angle; set => SetAngle(value);
        }
        public bool IsRandomAngle
        {
            get => Model.IsRandomAngle; set => SetIsRandomAngle(value);
        }
        public int Speed
        {
            get => Model.Speed; set => SetSpeed(value);
        }
        /// <summary>
        /// Read-only text derived from Duration and Speed; a Speed of 0 returns "Infinity" rather
        /// than dividing by zero.
        /// </summary>
        public string Period
        {
            get
            {
                // Only SetSpeed raises a notification for Period; a speed change made elsewhere
                // through OnSpeedChanged notifies Speed alone.
                if (Speed != 0)
                    return (Duration / Speed).ToString("0.00");

                return("Infinity");
            }
        }
       
        public float Scale
        {
            get => Model.Scale; set => SetScale(value);
        }

        /// <summary>
        /// Unsubscribes from the model first, then detaches and disposes the color stack only if it
        /// was ever created, and lets the base class clean up last.
        /// </summary>
        public override void Dispose()
        {
            Model.AngleChanged -= OnAngleChanged;
            Model.ColorStackChanged -= OnColorStackChanged;
            Model.DirectionChanged -= OnDirectionChanged;
            Model.FillStyleChanged -= OnFillStyleChanged;
            Model.IsRandomAngleChanged -= OnIsRandomAngleChanged;
            Model.RotationChanged -= OnRotationChanged;
            Model.SpeedChanged -= OnSpeedChanged;
            Model.ScaleChanged -= OnScaleChanged;

            if (_colorStack != null)
            {
                _colorStack.ColorStackChanged -= SetColorStack;
                _colorStack.Dispose();
            }

            base.Dispose();
        }

        /// <summary>
        /// The base class's entries come first and this type's own entries follow, in both the
        /// standard and the dialog lists.
        /// </summary>
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            var result = base.GetStandardPropertyColl();
            result.AddRange(GetOwnPropertyColl());
            return result;
        }

        protected override List<ControlDescription> GetDialogPropertyColl()
        {
            var result = base.GetDialogPropertyColl();
            result.AddRange(GetOwnPropertyColl());
            return result;
        }

        /// <summary>
        /// Always yields six entries: FillStyle, Speed, Period, Direction, Scale and ColorStack.
        /// More entries are added depending on FillStyle. ByBox adds Rotation. ByAngle and
        /// ByDistance add IsRandomAngle and Angle. Any other fill style adds nothing.
        /// </summary>
        private List<ControlDescription> GetOwnPropertyColl() {

            List<ControlDescription> result = new List<ControlDescription>() {
                new ControlDescription() {
                    // The Speed entry is labelled as a repeat count, with 0 allowed. That 0 value
                    // is the case Period shows as "Infinity".
                    PropertyName = nameof(FillStyle), DisplayName = UI.Strings.Resources.FillStyle,
                    Control = ControlEnum.ComboBoxEnum, ItemSource = Global.Helper.GetEnumValues<Model.Entities.Playing.Effects.Enums.FillStyles>(),
                    Category = UI.Strings.Resources.General,
                },
                new ControlDescription() {
                    PropertyName = nameof(Speed), DisplayName = UI.Strings.Resources.Repeat,
                    Control = ControlEnum.NumericUpDown, Minimum = 0F, Maximum = 1000000F, Mask = "g0", TickFrequency = 1,
                    Category = UI.Strings.Resources.General,
                },
                 new ControlDescription() {
                    PropertyName = nameof(Period), DisplayName = UI.Strings.Resources.Period,
                    Control = ControlEnum.TextEdit, IsEnabled = false,
                    Category = UI.Strings.Resources.General,
                },
                   new ControlDescription() {
                    PropertyName = nameof(Direction), DisplayName = UI.Strings.Resources.Direction,
                    Control = ControlEnum.ComboBoxEnum, ItemSource = Global.Helper.GetEnumValues<Model.Entities.Playing.Effects.Enums.InOutDirection>(),
                    Category = UI.Strings.Resources.General,
                },
                new ControlDescription() {
                    PropertyName = nameof(Scale), DisplayName = UI.Strings.Resources.Scale,
                    Control = ControlEnum.Slider, Maximum = 5, Minimum = 0.1F, TickFrequency = 0.1F, Mask = "g1",
                    Category = UI.Strings.Resources.General,
                },
                new ControlDescription() {
                    PropertyName = nameof(ColorStack), DisplayName = UI.Strings.Resources.ColorStack,
                    Control = ControlEnum.ColorStackEdit,
                    Category = UI.Strings.Resources.General,
                }
            };

            // The branch reads the model's fill style when the list is built, which is why
            // OnFillStyleChanged refreshes rather than notifying a single property.
            if (Model.FillStyle == AlbeDor.Model.Entities.Playing.Effects.Enums.FillStyles.ByBox)
            {
                result.AddRange(new[]{
                    new ControlDescription() {
                        PropertyName = nameof(Rotation), DisplayName = UI.Strings.Resources.Rotation,
                        Control = ControlEnum.ComboBoxEnum, ItemSource = Global.Helper.GetEnumValues<Model.Entities.Playing.Effects.Enums.Rotation>(),
                        Category = UI.Strings.Resources.General,
                    }
                });
            }
            else if (Model.FillStyle == AlbeDor.Model.Entities.Playing.Effects.Enums.FillStyles.ByAngle || Model.FillStyle == AlbeDor.Model.Entities.Playing.Effects.Enums.FillStyles.ByDistance)
            {
                // The Angle entry's IsEnabled takes the value of !IsRandomAngle once, when the
                // list is built. Toggling the flag therefore needs the DoRefresh in
                // OnIsRandomAngleChanged to rebuild this entry.
                result.AddRange(new[]{
                    new ControlDescription() {
                        PropertyName = nameof(IsRandomAngle), DisplayName = UI.Strings.Resources.RandomAngle,
                        Control = ControlEnum.CheckBox,
                        Category = UI.Strings.Resources.General,
                    },
                    new ControlDescription() {
                        PropertyName = nameof(Angle), IsEnabled=!IsRandomAngle, DisplayName = UI.Strings.Resources.Angle,
                        Control = ControlEnum.Slider, Maximum = 360, Minimum = 0, TickFrequency = 5, Mask = "g0",
                        Category = UI.Strings.Resources.General,
                    },
                });
            }

            return result;
        }

        /// <summary>
        /// These handlers only forward model events as notifications; the values themselves are
        /// read back through the getters.
        /// </summary>
        private void OnSpeedChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Speed));
        private void OnScaleChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Scale));
        private void OnRotationChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Rotation));
        /// <summary>
        /// Triggers a refresh because the Angle entry's enabled state is fixed inside the control
        /// list.
        /// </summary>
        private void OnIsRandomAngleChanged(object sender, EventArgs e) => DoRefresh();
        /// <summary>
        /// Triggers a refresh because the fill style decides whether Rotation or the angle entries
        /// appear.
        /// </summary>
        private void OnFillStyleChanged(object sender, EventArgs e) => DoRefresh();
        private void OnDirectionChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Direction));
        private void OnColorStackChanged(object sender, EventArgs e)
        {
            // Compares the stack's item models with the palette in order. If the change came from
            // the stack itself, the two already match and the same instance is kept. Otherwise the
            // stack is detached and disposed, and the next ColorStack read builds a fresh one.
            if (_colorStack != null && !_colorStack.ColorItemsVm.Select(c => c.Model).SequenceEqual(Model.ColorsPalette))
            {
                _colorStack.ColorStackChanged -= SetColorStack;
                _colorStack.Dispose();
                _colorStack = null;
            }
            // Raised in both cases, so the grid re-reads ColorStack and gets either the kept
            // instance or a rebuilt one.
            NotifyPropertyChanged(nameof(ColorStack));
        }
        private void OnAngleChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Angle));
 
        /// <summary>
        /// ToList turns the edited composite list into a list for the command. All other arguments
        /// are the model's current values, so only the colors change.
        /// </summary>
        private void SetColorStack(Model.Utils.Collections.CompositeColorList newValue) =>
            HistoryCommandBuilder.Current.ChangeGradientEffect(Model,
                Model.FillStyle, Model.Direction, Model.Rotation, Model.Angle, Model.IsRandomAngle, newValue.ToList(), Model.Speed, Model.Scale);
        /// <summary>
        /// Same pattern as the other setters: pass every current model value and substitute only
        /// the edited one.
        /// </summary>
        private void SetFillStyle(Model.Entities.Playing.Effects.Enums.FillStyles newValue) =>
            HistoryCommandBuilder.Current.ChangeGradientEffect(Model,
                newValue, Model.Direction, Model.Rotation, Model.Angle, Model.IsRandomAngle, Model.ColorsPalette, Model.Speed, Model.Scale);
        private void SetDirection(Model.Entities.Playing.Effects.Enums.InOutDirection newValue) =>
            HistoryCommandBuilder.Current.ChangeGradientEffect(Model,
                Model.FillStyle, newValue, Model.Rotation, Model.Angle, Model.IsRandomAngle, Model.ColorsPalette, Model.Speed, Model.Scale);
        private void SetRotation(Model.Entities.Playing.Effects.Enums.Rotation newValue) =>
           HistoryCommandBuilder.Current.ChangeGradientEffect(Model,
               Model.FillStyle, Model.Direction, newValue, Model.Angle, Model.IsRandomAngle, Model.ColorsPalette, Model.Speed, Model.Scale);
        private void SetAngle(int newValue) =>
            HistoryCommandBuilder.Current.ChangeGradientEffect(Model,
                Model.FillStyle, Model.Direction, Model.Rotation, newValue, Model.IsRandomAngle, Model.ColorsPalette, Model.Speed, Model.Scale);
        private void SetIsRandomAngle(bool newValue) =>
            HistoryCommandBuilder.Current.ChangeGradientEffect(Model,
                Model.FillStyle, Model.Direction, Model.Rotation, Model.Angle, newValue, Model.ColorsPalette, Model.Speed, Model.Scale);
        /// <summary>
        /// Also notifies Period, since it is computed from Speed and no model event handler
        /// announces it.
        /// </summary>
        private void SetSpeed(int newValue) {
            HistoryCommandBuilder.Current.ChangeGradientEffect(Model,
                Model.FillStyle, Model.Direction, Model.Rotation, Model.Angle, Model.IsRandomAngle, Model.ColorsPalette, newValue, Model.Scale);
            NotifyPropertyChanged(nameof(Period));
        }
        /// <summary>
        /// Scale's allowed range of 0.1 to 5 comes only from the slider description in
        /// GetOwnPropertyColl, not from this setter.
        /// </summary>
        private void SetScale(float newValue) =>
            HistoryCommandBuilder.Current.ChangeGradientEffect(Model,
                Model.FillStyle, Model.Direction, Model.Rotation, Model.Angle, Model.IsRandomAngle, Model.ColorsPalette, Model.Speed, newValue);
    }
}
