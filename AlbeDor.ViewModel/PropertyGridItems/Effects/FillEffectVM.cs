/*
 * Wraps a Fill effect model for a property grid, exposing its settings as bindable properties and
 * building the list of control rows shown for them. Each setter sends the full set of fill
 * settings, with one value replaced, to HistoryCommandBuilder.Current.ChangeFillEffect instead of
 * writing the model itself. The view model then learns of changes through the model's per-setting
 * events and answers with NotifyPropertyChanged or DoRefresh. The two color sub-view-models are
 * rebuilt whenever the model's matching color changes, and their own ColorChanged events feed back
 * into the same setter path. Dispose detaches every handler the constructor attached.
 */
using AlbeDor.UI.Strings;
using AlbeDor.CommonEntities.Color;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects
{
    /// <summary>
    /// Generic over T constrained to Fill, so the same grid logic serves Fill and any type derived
    /// from it, with Model typed as T.
    /// </summary>
    public class FillEffectVM<T> : BaseCyclicEffectVM<T> where T : Fill
    {
        /// <summary>
        /// Kept so the color sub-view-models can be recreated with the same service when the
        /// model's colors are replaced later.
        /// </summary>
        private readonly IInteractionService _interactionService;

        /// <summary>
        /// Not readonly because OnBackgroundColorChanged and OnCompColorChanged swap in new
        /// instances; the grid reaches them only through the BackgroundColor and CompColor
        /// properties.
        /// </summary>
        private CompositeColorVM _background;
        private CompositeColorVM _compColor;

        public FillEffectVM(T model, IInteractionService interactionService) : base(model, interactionService)
        {
            _interactionService = interactionService;

            // Each color sub-view-model wraps the model's current color, and its ColorChanged
            // event routes popup edits back into SetBackgroundColor or SetCompColor.
            _background = new CompositeColorVM(model.BackgroundColor, _interactionService);
            _background.ColorChanged += Background_ColorChanged;

            _compColor = new CompositeColorVM(model.CompColor, _interactionService);
            _compColor.ColorChanged += CompColor_ColorChanged;
            // Every model event subscribed here is removed in Dispose; a new subscription needs
            // its matching removal there, or the model keeps holding a delegate to this view
            // model.
            model.AngleChanged += OnAngleChanged;
            model.BackgroundColorChanged += OnBackgroundColorChanged;
            model.CompColorChanged += OnCompColorChanged;
            model.DirectionChanged += OnDirectionChanged;
            model.FillStyleChanged += OnFillStyleChanged;
            model.IsRandomAngleChanged += OnIsRandomAngleChanged;
            model.IsRandomColorChanged += OnIsRandomColorChanged;
            model.RotationChanged += OnRotationChanged;
            model.BlurFactorChanged += OnBlurFactorChanged;
            model.IsRevertEvenChanged += OnRevertEvenChanged;
        }

        /// <summary>
        /// Getters read straight from the model, while setters only issue a ChangeFillEffect call,
        /// so the displayed value moves when the model raises its change event.
        /// </summary>
        public FillStyles FillStyle
        {
            get => Model.FillStyle;
            set => SetFillStyle(value);
        }
        public InOutDirection Direction
        {
            get => Model.Direction;
            set => SetDirection(value);
        }
        public Rotation Rotation
        {
            get => Model.Rotation;
            set => SetRotation(value);
        }
        public int BlurFactor
        {
            get => Model.BlurFactor;
            set => SetBlurFactor(value);
        }
        public int Angle
        {
            get => Model.Angle;
            set => SetAngle(value);
        }
        public bool IsRevertEven
        {
            get => Model.IsRevertEven;
            set => SetIsRevertEven(value);
        }
        public bool IsRandomAngle
        {
            get => Model.IsRandomAngle;
            set => SetIsRandomAngle(value);
        }
        /// <summary>
        /// Assignments through this property are ignored; the instance changes only when
        /// OnBackgroundColorChanged rebuilds it from the model.
        /// </summary>
        public CompositeColorVM BackgroundColor
        {
            get => _background;
            set { }
        }
        /// <summary>
        /// As with BackgroundColor, the setter does nothing and the instance is replaced only in
        /// OnCompColorChanged.
        /// </summary>
        public CompositeColorVM CompColor
        {
            get => _compColor;
            set { }
        }
        public bool IsRandomColor
        {
            get => Model.IsRandomColor;
            set => SetIsRandomColor(value);
        }

        /// <summary>
        /// Unsubscribes from whichever color sub-view-models are current, which may be instances
        /// created after construction by the color-change handlers.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Model.AngleChanged -= OnAngleChanged;
            Model.BackgroundColorChanged -= OnBackgroundColorChanged;
            Model.CompColorChanged -= OnCompColorChanged;
            Model.DirectionChanged -= OnDirectionChanged;
            Model.FillStyleChanged -= OnFillStyleChanged;
            Model.IsRandomAngleChanged -= OnIsRandomAngleChanged;
            Model.IsRandomColorChanged -= OnIsRandomColorChanged;
            Model.RotationChanged -= OnRotationChanged;
            Model.BlurFactorChanged -= OnBlurFactorChanged;
            Model.IsRevertEvenChanged -= OnRevertEvenChanged;

            _background.ColorChanged -= Background_ColorChanged;
            _compColor.ColorChanged -= CompColor_ColorChanged;
        }

        /// <summary>
        /// The CompColor popup's own IsEnabled is synced to IsRandomColor before the rows are
        /// built, matching the IsEnabled given to the CompColor row below; the dialog path does not
        /// do this sync.
        /// </summary>
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            _compColor.IsEnabled = !IsRandomColor;
            var propertyCollection = base.GetStandardPropertyColl();
            propertyCollection.AddRange(GetOwnPropertyColl());
            return propertyCollection;
        }
        /// <summary>
        /// Adds the same fill rows after the base rows, but leaves _compColor.IsEnabled as it was
        /// last set.
        /// </summary>
        protected override List<ControlDescription> GetDialogPropertyColl()
        {
            var propertyCollection = base.GetDialogPropertyColl();
            propertyCollection.AddRange(GetOwnPropertyColl());
            return propertyCollection;
        }

        /// <summary>
        /// Rows are computed from the model's FillStyle, IsRandomAngle and IsRandomColor at the
        /// moment of the call, which is why changes to those three trigger DoRefresh rather than a
        /// single property notification.
        /// </summary>
        private List<ControlDescription> GetOwnPropertyColl()
        {
            var propertyCollection = new List<ControlDescription>();

            // PropertyName must match a property on this class by exact spelling, since these
            // strings are also used in NotifyPropertyChanged calls below.
            propertyCollection.Add(new ControlDescription
            {
                PropertyName = "FillStyle",
                DisplayName = Resources.FillStyle,
                Control = ControlEnum.ComboBoxEnum,
                ItemSource = Helper.GetEnumValues<FillStyles>(),
                Category = Resources.General
            });

            // Direction has no effect on a one-side fill, so the row is shown but disabled for OneSide.
            propertyCollection.Add(new ControlDescription
            {
                PropertyName = "Direction",
                DisplayName = Resources.Direction,
                Control = ControlEnum.ComboBoxEnum,
                IsEnabled = Model.FillStyle != FillStyles.OneSide,
                ItemSource = Helper.GetEnumValues<InOutDirection>(),
                Category = Resources.General
            });

            // Plain checkbox bound to IsRevertEven; it is shown for every fill style.
            propertyCollection.Add(new ControlDescription
            {
                PropertyName = "IsRevertEven",
                DisplayName = Resources.RevertEven,
                Control = ControlEnum.CheckBox,
                Category = Resources.General
            });
            // Both color rows use the composite color popup, bound to the sub-view-model objects
            // rather than to the model's colors.
            propertyCollection.Add(new ControlDescription
            {
                PropertyName = "BackgroundColor",
                DisplayName = Resources.BackgroundColor,
                Control = ControlEnum.CompositeColorPopup,
                Category = Resources.General
            });

            // Disabled while a random color is chosen, so the fill color cannot be edited then.
            propertyCollection.Add(new ControlDescription
            {
                PropertyName = "CompColor",
                DisplayName = Resources.FillColor,
                Control = ControlEnum.CompositeColorPopup,
                Category = Resources.General,
                IsEnabled = !IsRandomColor
            });
            // Slider limited to 0–100 with mask g0 so only whole numbers show; SetBlurFactor
            // itself applies no range check.
            propertyCollection.Add(new ControlDescription
            {
                PropertyName = "BlurFactor",
                DisplayName = Resources.BlurFactor,
                Control = ControlEnum.Slider,
                Minimum = 0,
                Maximum = 100,
                Mask = "g0",
                Category = Resources.General
            });

            // Rotation appears only for Fan. Fan, OneSide and TwoSides all get the
            // random-angle and Angle rows. Any other fill style gets none of these three rows.
            if (Model.FillStyle == FillStyles.Fan)
            {
                // Rotation row exists only in this Fan branch.
                propertyCollection.Add(new ControlDescription
                {
                    PropertyName = "Rotation",
                    DisplayName = Resources.Rotation,
                    Control = ControlEnum.ComboBoxEnum,
                    ItemSource = Helper.GetEnumValues<Rotation>(),
                    Category = Resources.General
                });
                propertyCollection.Add(new ControlDescription
                {
                    PropertyName = "IsRandomAngle",
                    DisplayName = Resources.RandomAngle,
                    Control = ControlEnum.CheckBox,
                    Category = Resources.General
                });
                // Angle slider spans 0–360 in ticks of 5 and is greyed out while IsRandomAngle is
                // true; SetAngle performs no clamping of its own.
                propertyCollection.Add(new ControlDescription
                {
                    PropertyName = "Angle",
                    DisplayName = Resources.Angle,
                    Control = ControlEnum.Slider,
                    IsEnabled = !IsRandomAngle,
                    Maximum = 360,
                    Minimum = 0,
                    TickFrequency = 5,
                    Mask = "g0",
                    Category = Resources.General
                });
            }
            else
            {
                // Styles other than OneSide and TwoSides match no case and fall out of the switch
                // with no extra rows.
                switch (Model.FillStyle)
                {
                    // OneSide and TwoSides share the angle controls but have no Rotation row.
                    case FillStyles.OneSide:
                    case FillStyles.TwoSides:
                        {
                            propertyCollection.Add(new ControlDescription
                            {
                                PropertyName = "IsRandomAngle",
                                DisplayName = Resources.RandomAngle,
                                Control = ControlEnum.CheckBox,
                                Category = Resources.General
                            });
                            propertyCollection.Add(new ControlDescription
                            {
                                PropertyName = "Angle",
                                DisplayName = Resources.Angle,
                                IsEnabled = !IsRandomAngle,
                                Control = ControlEnum.Slider,
                                Maximum = 360,
                                Minimum = 0,
                                TickFrequency = 5,
                                Mask = "g0",
                                Category = Resources.General
                            });
                            break;
                        }
                }
            }

            // Rows appear in the order added; for example Fan gives nine rows (FillStyle,
            // Direction, IsRevertEven, BackgroundColor, CompColor, BlurFactor, Rotation,
            // IsRandomAngle, Angle), OneSide gives eight with Direction disabled and no Rotation,
            // and any other style gives six.
            return propertyCollection;
        }

        #region SubViewModel events
        /// <summary>
        /// Fires when the user edits the color in the popup; the sub-view-model's current
        /// CompositeColor is forwarded as the new fill color.
        /// </summary>
        private void CompColor_ColorChanged(object sender, EventArgs e)
        {
            SetCompColor(_compColor.Model);
        }

        /// <summary>
        /// Same path for the background popup, forwarding the sub-view-model's color into
        /// SetBackgroundColor.
        /// </summary>
        private void Background_ColorChanged(object sender, EventArgs e)
        {
            SetBackgroundColor(_background.Model);
        }
        #endregion


        /// <summary>
        /// Settings that do not change the row layout only need a single property notification.
        /// </summary>
        private void OnBlurFactorChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged("BlurFactor");
        }
        private void OnRotationChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Rotation");
        }
        private void OnRevertEvenChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged("IsRevertEven");
        }
        /// <summary>
        /// Toggling random color changes whether the CompColor row and popup are enabled, so the
        /// whole grid is refreshed.
        /// </summary>
        private void OnIsRandomColorChanged(object sender, EventArgs e)
        {
            DoRefresh();
        }

        /// <summary>
        /// Toggling random angle changes whether the Angle row is enabled, so the grid is
        /// refreshed.
        /// </summary>
        private void OnIsRandomAngleChanged(object sender, EventArgs e)
        {
            DoRefresh();
        }

        /// <summary>
        /// Fill style decides whether Direction is enabled and which of the Rotation and angle rows
        /// exist.
        /// </summary>
        private void OnFillStyleChanged(object sender, EventArgs e)
        {
            DoRefresh();
        }

        private void OnDirectionChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Direction");
        }

        /// <summary>
        /// The old instance is detached before replacement so it no longer feeds SetCompColor; the
        /// new one wraps Model.CompColor, and the notification makes the grid rebind to it.
        /// </summary>
        private void OnCompColorChanged(object sender, EventArgs e)
        {
            _compColor.ColorChanged -= CompColor_ColorChanged;
            _compColor = new CompositeColorVM(Model.CompColor, _interactionService);
            _compColor.ColorChanged += CompColor_ColorChanged;
            NotifyPropertyChanged("CompColor");
        }

        /// <summary>
        /// Same rebuild for the background color: detach, recreate from Model.BackgroundColor,
        /// reattach, notify.
        /// </summary>
        private void OnBackgroundColorChanged(object sender, EventArgs e)
        {
            _background.ColorChanged -= Background_ColorChanged;
            _background = new CompositeColorVM(Model.BackgroundColor, _interactionService);
            _background.ColorChanged += Background_ColorChanged;
            NotifyPropertyChanged("BackgroundColor");
        }

        private void OnAngleChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Angle");
        }

        /// <summary>
        /// Each setter passes twelve arguments in a fixed order (model, style, direction, rotation,
        /// angle, random angle, background, fill color, random color, repeat, blur, revert even),
        /// copying every current value from the model except the one being changed; Repeat is
        /// always copied since no property here edits it.
        /// </summary>
        private void SetFillStyle(FillStyles newFillStyle)
        {
            HistoryCommandBuilder.Current.ChangeFillEffect(Model, newFillStyle, Model.Direction, Model.Rotation,
                Model.Angle, Model.IsRandomAngle, Model.BackgroundColor, Model.CompColor, Model.IsRandomColor, Model.Repeat,
                Model.BlurFactor, Model.IsRevertEven);
        }
        /// <summary>
        /// Only the direction argument differs from the model's current state.
        /// </summary>
        private void SetDirection(InOutDirection newValue)
        {
            HistoryCommandBuilder.Current.ChangeFillEffect(Model, Model.FillStyle, newValue, Model.Rotation,
                Model.Angle, Model.IsRandomAngle, Model.BackgroundColor, Model.CompColor, Model.IsRandomColor, Model.Repeat,
                Model.BlurFactor, Model.IsRevertEven);
        }
        /// <summary>
        /// Rotation is replaced even for non-Fan styles, although its row is shown only for Fan.
        /// </summary>
        private void SetRotation(Rotation newValue)
        {
            HistoryCommandBuilder.Current.ChangeFillEffect(Model, Model.FillStyle, Model.Direction, newValue,
                Model.Angle, Model.IsRandomAngle, Model.BackgroundColor, Model.CompColor, Model.IsRandomColor, Model.Repeat,
                Model.BlurFactor, Model.IsRevertEven);
        }
        /// <summary>
        /// Angle is passed as given, so values outside 0–360 are prevented only by the slider.
        /// </summary>
        private void SetAngle(int newValue)
        {
            HistoryCommandBuilder.Current.ChangeFillEffect(Model, Model.FillStyle, Model.Direction, Model.Rotation,
                newValue, Model.IsRandomAngle, Model.BackgroundColor, Model.CompColor, Model.IsRandomColor, Model.Repeat,
                Model.BlurFactor, Model.IsRevertEven);
        }
        /// <summary>
        /// IsRevertEven is the last argument, after BlurFactor.
        /// </summary>
        private void SetIsRevertEven(bool newValue)
        {
            HistoryCommandBuilder.Current.ChangeFillEffect(Model, Model.FillStyle, Model.Direction, Model.Rotation,
                Model.Angle, Model.IsRandomAngle, Model.BackgroundColor, Model.CompColor, Model.IsRandomColor, Model.Repeat,
                Model.BlurFactor, newValue);
        }
        /// <summary>
        /// Changing IsRandomAngle leaves the stored Angle untouched.
        /// </summary>
        private void SetIsRandomAngle(bool newValue)
        {
            HistoryCommandBuilder.Current.ChangeFillEffect(Model, Model.FillStyle, Model.Direction, Model.Rotation,
                Model.Angle, newValue, Model.BackgroundColor, Model.CompColor, Model.IsRandomColor, Model.Repeat,
                Model.BlurFactor, Model.IsRevertEven);
        }
        /// <summary>
        /// Receives the color from the background sub-view-model and puts it in the background
        /// slot.
        /// </summary>
        private void SetBackgroundColor(CompositeColor newValue)
        {
            HistoryCommandBuilder.Current.ChangeFillEffect(Model, Model.FillStyle, Model.Direction, Model.Rotation,
                Model.Angle, Model.IsRandomAngle, newValue, Model.CompColor, Model.IsRandomColor, Model.Repeat,
                Model.BlurFactor, Model.IsRevertEven);
        }
        /// <summary>
        /// Receives the color from the fill-color sub-view-model and puts it in the slot after the
        /// background color.
        /// </summary>
        private void SetCompColor(CompositeColor newValue)
        {
            HistoryCommandBuilder.Current.ChangeFillEffect(Model, Model.FillStyle, Model.Direction, Model.Rotation,
                Model.Angle, Model.IsRandomAngle, Model.BackgroundColor, newValue, Model.IsRandomColor, Model.Repeat,
                Model.BlurFactor, Model.IsRevertEven);
        }
        /// <summary>
        /// Random color flag is replaced while the stored fill color is passed through unchanged.
        /// </summary>
        private void SetIsRandomColor(bool newValue)
        {
            HistoryCommandBuilder.Current.ChangeFillEffect(Model, Model.FillStyle, Model.Direction, Model.Rotation,
                Model.Angle, Model.IsRandomAngle, Model.BackgroundColor, Model.CompColor, newValue, Model.Repeat,
                Model.BlurFactor, Model.IsRevertEven);
        }
        /// <summary>
        /// Blur factor is passed unchecked; the 0–100 range exists only on the slider row.
        /// </summary>
        private void SetBlurFactor(int blurFactor)
        {
            HistoryCommandBuilder.Current.ChangeFillEffect(Model, Model.FillStyle, Model.Direction, Model.Rotation,
                Model.Angle, Model.IsRandomAngle, Model.BackgroundColor, Model.CompColor, Model.IsRandomColor, Model.Repeat,
                blurFactor, Model.IsRevertEven);
        }
    }
}
