/*
 * Code-behind for a numeric editor user control built around an inner element named
 * NumericControl. It registers dependency properties for the value, step, mask, bounds and
 * placeholder text. It also steers keyboard focus and selection to the inner editor. Pressing
 * Enter or double-clicking leaves the editor's whole text selected so that a new number can be
 * typed over it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class CustomNumericControl
    {
        /// <summary>
        /// The value is a nullable float with no default metadata, so it starts as null, while the
        /// step and bounds use decimal.
        /// </summary>
        public static readonly DependencyProperty EditValueProperty
            = DependencyProperty.Register(nameof(EditValue), typeof(float?), typeof(CustomNumericControl));
        /// <summary>
        /// The step defaults to 1.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty
            = DependencyProperty.Register(nameof(Increment), typeof(decimal), typeof(CustomNumericControl), new PropertyMetadata(decimal.One));
        public static readonly DependencyProperty MaskProperty
            = DependencyProperty.Register(nameof(Mask), typeof(string), typeof(CustomNumericControl));
        public static readonly DependencyProperty MinValueProperty
            = DependencyProperty.Register(nameof(MinValue), typeof(decimal?), typeof(CustomNumericControl));
        /// <summary>
        /// Null bounds are the default for both limits.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty
            = DependencyProperty.Register(nameof(MaxValue), typeof(decimal?), typeof(CustomNumericControl));
        /// <summary>
        /// The default is the empty string, so IsNullTextVisible starts out false.
        /// </summary>
        public static readonly DependencyProperty NullTextProperty
            = DependencyProperty.Register(nameof(NullText), typeof(string), typeof(CustomNumericControl), new PropertyMetadata(string.Empty));

        public CustomNumericControl()
        {
            InitializeComponent();
            // A zero-sized context menu replaces the inner editor's own menu, so right-clicking
            // shows nothing visible.
            NumericControl.ContextMenu = new ContextMenu { Width = 0, Height = 0 };
        }

        public float? EditValue
        {
            get => (float?)GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        public decimal Increment
        {
            get => (decimal)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        public decimal? MinValue
        {
            get => (decimal?)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public decimal? MaxValue
        {
            get => (decimal?)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public string NullText
        {
            get => (string)GetValue(NullTextProperty);
            set => SetValue(NullTextProperty, value);
        }

        /// <summary>
        /// Computed from NullText on each read and not registered as a dependency property.
        /// </summary>
        public bool IsNullTextVisible => !string.IsNullOrEmpty(NullText);

        private void RootKeyDown(object sender, KeyEventArgs e)
        {
            // On Enter, focus moves to the next element below and is then pulled back, so the
            // editor ends up focused with all of its text selected.
            if (e.Key == Key.Enter)
            {
                NumericControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                NumericControl.Focus();
                NumericControl.SelectAll();
            }
        }

        /// <summary>
        /// Focus that lands on the user control itself is forwarded to the inner editor.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            NumericControl.Focus();
        }

        private void NumericControl_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            NumericControl.SelectAll();
        }
    }
}
