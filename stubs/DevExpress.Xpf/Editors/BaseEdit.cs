// Plain stand-in for the DevExpress.Xpf.Editors editors (not served by any registry): thin WPF
// types that let the project's code compile and run; no vendor code. An editor holds its value in
// EditValue; the text editors show it in a WPF TextBox and post typed text to EditValue after the
// Validate handlers accept it.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.XtraEditors.DXErrorProvider;

namespace DevExpress.Xpf.Editors
{
    public enum MaskType
    {
        None,
        Numeric,
        RegEx,
        DateTime
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; }
    }

    /// <summary>Asks whether Value may be posted; a handler clears IsValid to refuse it.</summary>
    public class ValidationEventArgs : RoutedEventArgs
    {
        public ValidationEventArgs(RoutedEvent routedEvent, object source, object value) : base(routedEvent, source)
        {
            Value = value;
        }

        public object Value { get; }
        public bool IsValid { get; set; } = true;
        public object ErrorContent { get; set; }
        public ErrorType ErrorType { get; set; } = ErrorType.Default;
    }

    public abstract class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((BaseEdit)d).OnEditValueChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(BaseEdit));

        public static readonly DependencyProperty ShowBorderProperty = DependencyProperty.Register(nameof(ShowBorder), typeof(bool), typeof(BaseEdit),
            new PropertyMetadata(true, (d, e) => ((BaseEdit)d).BorderThickness = (bool)e.NewValue ? new Thickness(1) : new Thickness(0)));

        public static readonly DependencyProperty NullTextProperty = DependencyProperty.Register(nameof(NullText), typeof(string), typeof(BaseEdit));

        public static readonly DependencyProperty ShowNullTextProperty = DependencyProperty.Register(nameof(ShowNullText), typeof(bool), typeof(BaseEdit),
            new PropertyMetadata(true));

        private static readonly DependencyPropertyKey HasValidationErrorPropertyKey = DependencyProperty.RegisterReadOnly(nameof(HasValidationError),
            typeof(bool), typeof(BaseEdit), new PropertyMetadata(false));

        public static readonly DependencyProperty HasValidationErrorProperty = HasValidationErrorPropertyKey.DependencyProperty;

        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(EditValueChanged), RoutingStrategy.Direct,
            typeof(EditValueChangedEventHandler), typeof(BaseEdit));

        public static readonly RoutedEvent ValidateEvent = EventManager.RegisterRoutedEvent(nameof(Validate), RoutingStrategy.Direct,
            typeof(ValidationEventHandler), typeof(BaseEdit));

        static BaseEdit()
        {
            BorderThicknessProperty.OverrideMetadata(typeof(BaseEdit), new FrameworkPropertyMetadata(new Thickness(1)));
            BorderBrushProperty.OverrideMetadata(typeof(BaseEdit), new FrameworkPropertyMetadata(Brushes.Gray));
            VerticalContentAlignmentProperty.OverrideMetadata(typeof(BaseEdit), new FrameworkPropertyMetadata(VerticalAlignment.Center));
        }

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public bool ShowBorder { get => (bool)GetValue(ShowBorderProperty); set => SetValue(ShowBorderProperty, value); }
        /// <summary>
        /// NullText is only stored in this stub, so an editor whose EditValue is null shows empty
        /// text; the DevExpress editors show NullText in that case.
        /// </summary>
        public string NullText { get => (string)GetValue(NullTextProperty); set => SetValue(NullTextProperty, value); }
        public bool ShowNullText { get => (bool)GetValue(ShowNullTextProperty); set => SetValue(ShowNullTextProperty, value); }
        public bool HasValidationError => (bool)GetValue(HasValidationErrorProperty);

        public event EditValueChangedEventHandler EditValueChanged
        {
            add => AddHandler(EditValueChangedEvent, value);
            remove => RemoveHandler(EditValueChangedEvent, value);
        }

        public event ValidationEventHandler Validate
        {
            add => AddHandler(ValidateEvent, value);
            remove => RemoveHandler(ValidateEvent, value);
        }

        protected virtual void OnEditValueChanged(object oldValue, object newValue)
        {
            RaiseEvent(new EditValueChangedEventArgs(oldValue, newValue) { RoutedEvent = EditValueChangedEvent, Source = this });
        }

        /// <summary>
        /// Runs the Validate handlers for a value; a refused value marks the editor (red border,
        /// the error as tool tip) and is not posted.
        /// </summary>
        protected bool ValidateValue(object value)
        {
            var e = new ValidationEventArgs(ValidateEvent, this, value);
            RaiseEvent(e);
            SetValue(HasValidationErrorPropertyKey, !e.IsValid);
            if (e.IsValid)
            {
                ClearValue(ToolTipProperty);
                ClearValue(BorderBrushProperty);
            }
            else
            {
                ToolTip = e.ErrorContent;
                BorderBrush = e.ErrorType == ErrorType.Warning ? Brushes.Orange : Brushes.Red;
            }
            return e.IsValid;
        }

        /// <summary>A binding to a property of the editor itself, for templates built in code.</summary>
        protected static Binding Self(DependencyProperty property, BindingMode mode = BindingMode.OneWay) =>
            new Binding(property.Name) { RelativeSource = RelativeSource.TemplatedParent, Mode = mode };
    }

    public class TextEdit : BaseEdit
    {
        public static readonly DependencyProperty TextProperty = TextBox.TextProperty.AddOwner(typeof(TextEdit),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((TextEdit)d).OnTextChanged((string)e.NewValue), null, false, UpdateSourceTrigger.LostFocus));

        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(nameof(Mask), typeof(string), typeof(TextEdit));

        public static readonly DependencyProperty MaskTypeProperty = DependencyProperty.Register(nameof(MaskType), typeof(MaskType), typeof(TextEdit),
            new PropertyMetadata(MaskType.None));

        public static readonly DependencyProperty TextWrappingProperty = TextBox.TextWrappingProperty.AddOwner(typeof(TextEdit));

        private bool _syncing;

        static TextEdit()
        {
            TemplateProperty.OverrideMetadata(typeof(TextEdit), new FrameworkPropertyMetadata(CreateTextTemplate(typeof(TextEdit), null)));
        }

        public TextEdit()
        {
            CommandManager.AddPreviewExecutedHandler(this, OnPreviewExecuted);
            GotKeyboardFocus += (s, e) =>
            {
                if (e.NewFocus == this)
                    Editor?.Focus();
            };
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        /// <summary>Stored only; typed text is not masked.</summary>
        public string Mask { get => (string)GetValue(MaskProperty); set => SetValue(MaskProperty, value); }

        /// <summary>Stored only; typed text is not masked.</summary>
        public MaskType MaskType { get => (MaskType)GetValue(MaskTypeProperty); set => SetValue(MaskTypeProperty, value); }

        public TextWrapping TextWrapping { get => (TextWrapping)GetValue(TextWrappingProperty); set => SetValue(TextWrappingProperty, value); }

        /// <summary>The TextBox of the template.</summary>
        protected TextBox Editor => GetTemplateChild("PART_Editor") as TextBox;

        public void SelectAll() => Editor?.SelectAll();

        public virtual void Undo() => Editor?.Undo();

        protected virtual void Undo(object sender, ExecutedRoutedEventArgs e) => Undo();

        /// <summary>The value typed text stands for; by default the text, or the current value's type when it converts.</summary>
        protected virtual object ParseEditValue(string text)
        {
            var current = EditValue;
            if (current == null || current is string || string.IsNullOrEmpty(text))
                return text;
            try
            {
                return Convert.ChangeType(text, current.GetType(), CultureInfo.CurrentCulture);
            }
            catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException)
            {
                return text;
            }
        }

        /// <summary>The text shown for a value.</summary>
        protected virtual string FormatEditValue(object value) => Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (!_syncing)
            {
                _syncing = true;
                try
                {
                    Text = FormatEditValue(newValue);
                }
                finally
                {
                    _syncing = false;
                }
            }
            base.OnEditValueChanged(oldValue, newValue);
        }

        private void OnTextChanged(string text)
        {
            if (_syncing)
                return;
            var value = ParseEditValue(text);
            if (!ValidateValue(value))
                return;
            _syncing = true;
            try
            {
                EditValue = value;
            }
            finally
            {
                _syncing = false;
            }
        }

        private void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command != ApplicationCommands.Undo)
                return;
            e.Handled = true;
            Undo(sender, e);
        }

        /// <summary>A border holding the TextBox PART_Editor (bound to Text), with an optional element at its left.</summary>
        protected static ControlTemplate CreateTextTemplate(Type ownerType, FrameworkElementFactory left)
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BorderBrushProperty, Self(BorderBrushProperty));
            border.SetBinding(Border.BorderThicknessProperty, Self(BorderThicknessProperty));
            border.SetBinding(Border.BackgroundProperty, Self(BackgroundProperty));
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            if (left != null)
                dock.AppendChild(left);
            var box = new FrameworkElementFactory(typeof(TextBox), "PART_Editor");
            box.SetValue(BorderThicknessProperty, new Thickness(0));
            box.SetValue(BackgroundProperty, Brushes.Transparent);
            box.SetBinding(TextBox.TextProperty, new Binding(nameof(Text))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            box.SetBinding(TextBox.IsReadOnlyProperty, Self(IsReadOnlyProperty));
            box.SetBinding(TextBox.TextWrappingProperty, Self(TextWrappingProperty));
            box.SetBinding(HorizontalContentAlignmentProperty, Self(HorizontalContentAlignmentProperty));
            box.SetBinding(VerticalContentAlignmentProperty, Self(VerticalContentAlignmentProperty));
            box.SetBinding(PaddingProperty, Self(PaddingProperty));
            box.SetBinding(ForegroundProperty, Self(ForegroundProperty));
            dock.AppendChild(box);
            border.AppendChild(dock);
            return new ControlTemplate(ownerType) { VisualTree = border };
        }
    }

    /// <summary>A text editor for numbers; Up and Down add or take away Increment within MinValue..MaxValue.</summary>
    public class SpinEdit : TextEdit
    {
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(nameof(Increment), typeof(decimal), typeof(SpinEdit),
            new PropertyMetadata(1m));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(decimal?), typeof(SpinEdit));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof(decimal?), typeof(SpinEdit));

        public decimal Increment { get => (decimal)GetValue(IncrementProperty); set => SetValue(IncrementProperty, value); }
        public decimal? MinValue { get => (decimal?)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        public decimal? MaxValue { get => (decimal?)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }

        /// <summary>EditValue as a number (0 when it is not one).</summary>
        public decimal Value
        {
            get => ToDecimal(EditValue) ?? 0m;
            set => EditValue = Clamp(value);
        }

        protected override object ParseEditValue(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var number) ? Clamp(number) : text;
        }

        /// <summary>
        /// In this stub only the Up and Down keys change the value, because the template is the
        /// plain text box from TextEdit. The DevExpress SpinEdit also shows spin buttons.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (IsReadOnly || (e.Key != Key.Up && e.Key != Key.Down))
                return;
            Value += e.Key == Key.Up ? Increment : -Increment;
            SelectAll();
            e.Handled = true;
        }

        private decimal Clamp(decimal value)
        {
            if (MinValue is decimal min && value < min)
                value = min;
            if (MaxValue is decimal max && value > max)
                value = max;
            return value;
        }

        private static decimal? ToDecimal(object value)
        {
            try
            {
                return value == null ? null : Convert.ToDecimal(value, CultureInfo.CurrentCulture);
            }
            catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException)
            {
                return null;
            }
        }
    }

    /// <summary>A text editor with a drop-down; the drop-down part is left to the subclasses.</summary>
    public abstract class PopupBaseEdit : TextEdit
    {
    }

    /// <summary>A colour editor: a swatch and the colour's "#AARRGGBB" text; EditValue is a Color.</summary>
    public class PopupColorEdit : PopupBaseEdit
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Color), typeof(PopupColorEdit),
            new FrameworkPropertyMetadata(Colors.Transparent, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((PopupColorEdit)d).EditValue = e.NewValue));

        /// <summary>
        /// Nothing drops down here. The template only adds a colour swatch to the left of the text.
        /// The DevExpress PopupColorEdit opens a colour palette in its drop-down.
        /// </summary>
        static PopupColorEdit()
        {
            var swatch = new FrameworkElementFactory(typeof(Border));
            swatch.SetValue(WidthProperty, 20.0);
            swatch.SetValue(MarginProperty, new Thickness(2));
            swatch.SetBinding(Border.BackgroundProperty, new Binding(nameof(Color))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new ColorToBrushConverter()
            });
            TemplateProperty.OverrideMetadata(typeof(PopupColorEdit), new FrameworkPropertyMetadata(CreateTextTemplate(typeof(PopupColorEdit), swatch)));
        }

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        protected override object ParseEditValue(string text)
        {
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : ColorConverter.ConvertFromString(text.Trim());
            }
            catch (FormatException)
            {
                return text;
            }
        }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (newValue is Color color)
                Color = color;
            base.OnEditValueChanged(oldValue, newValue);
        }

        private sealed class ColorToBrushConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                value is Color color ? new SolidColorBrush(color) : Brushes.Transparent;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }
    }

    /// <summary>A progress bar whose value is EditValue; ProgressBarMarqueeStyleSettings make it indeterminate.</summary>
    public class ProgressBarEdit : BaseEdit
    {
        public static readonly DependencyProperty MinimumProperty = RangeBase(nameof(Minimum), 0.0);
        public static readonly DependencyProperty MaximumProperty = RangeBase(nameof(Maximum), 100.0);
        public static readonly DependencyProperty StyleSettingsProperty = DependencyProperty.Register(nameof(StyleSettings),
            typeof(BaseEditStyleSettings), typeof(ProgressBarEdit));

        private static DependencyProperty RangeBase(string name, double defaultValue) =>
            DependencyProperty.Register(name, typeof(double), typeof(ProgressBarEdit), new PropertyMetadata(defaultValue));

        static ProgressBarEdit()
        {
            var bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetBinding(System.Windows.Controls.Primitives.RangeBase.MinimumProperty, Self(MinimumProperty));
            bar.SetBinding(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, Self(MaximumProperty));
            bar.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new Binding(nameof(EditValue))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new ToDoubleConverter()
            });
            bar.SetBinding(ProgressBar.IsIndeterminateProperty, new Binding(nameof(StyleSettings))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new IsMarqueeConverter()
            });
            TemplateProperty.OverrideMetadata(typeof(ProgressBarEdit),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(ProgressBarEdit)) { VisualTree = bar }));
        }

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public BaseEditStyleSettings StyleSettings { get => (BaseEditStyleSettings)GetValue(StyleSettingsProperty); set => SetValue(StyleSettingsProperty, value); }

        private sealed class ToDoubleConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                try
                {
                    return value == null ? 0.0 : System.Convert.ToDouble(value, culture);
                }
                catch (Exception ex) when (ex is FormatException or InvalidCastException)
                {
                    return 0.0;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }

        private sealed class IsMarqueeConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is ProgressBarMarqueeStyleSettings;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }
    }

    public abstract class BaseEditStyleSettings : DependencyObject
    {
    }

    public class ProgressBarMarqueeStyleSettings : BaseEditStyleSettings
    {
    }

    /// <summary>Makes a ComboBoxEdit a list of check items whose EditValue is the List&lt;object&gt; of the checked values.</summary>
    public class CheckedComboBoxStyleSettings : BaseEditStyleSettings
    {
    }

    /// <summary>An entry of a filter or combo list: the text shown and the value it stands for.</summary>
    public class CustomComboBoxItem
    {
        public object DisplayValue { get; set; }
        public object EditValue { get; set; }

        public override string ToString() => Convert.ToString(DisplayValue, CultureInfo.CurrentCulture);
    }
}
