/*
 * Mirrors four dependency properties into named child elements: Minimum and Maximum go to the
 * Slider and to their text labels, and CurrentValue goes to the Slider value. The Button caption
 * is rebuilt whenever CurrentValue or ButtonLabel changes. Callbacks run only on change, so the
 * zero and empty defaults are never written to the children. Until a property first changes,
 * whatever the markup set stays in place.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// Interaction logic for SliderButton.xaml
    /// </summary>
    public partial class SliderButton : UserControl
    {
        /// <summary>
        /// A copy of ButtonLabel kept by OnButtonLabelChanged, so the caption can be rebuilt when
        /// only the value changes.
        /// </summary>
        private string _buttonLabel;

        public SliderButton()
        {
            InitializeComponent();
        }

        #region ==Minimum - Dependency Property

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(SliderButton),
                new FrameworkPropertyMetadata((double)0, OnMinimumChanged));

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderButton slider = d as SliderButton;
            if(slider is not null)
            {
                slider.Slider.Minimum = (double)e.NewValue;
                // ToString formats the number with the current culture, so 0.5 may show as "0.5"
                // or "0,5".
                slider.txtMinimum.Text = e.NewValue.ToString();
            }
        }

        #endregion

        #region ==MaxValue - Dependency Property

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(SliderButton),
                new FrameworkPropertyMetadata((double)0, OnMaximumChanged));

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderButton slider = d as SliderButton;
            if(slider is not null)
            {
                slider.Slider.Maximum = (double)e.NewValue;
                slider.txtMaximum.Text = e.NewValue.ToString();
            }
        }

        #endregion

        #region ==CurrentValue - Dependency Property

        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(double), typeof(SliderButton),
                new FrameworkPropertyMetadata((double)0, OnCurrentValueChanged));

        public double CurrentValue
        {
            get => (double)GetValue(CurrentValueProperty);
            set => SetValue(CurrentValueProperty, value);
        }

        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderButton slider = d as SliderButton;
            if(slider is not null)
            {
                slider.Slider.Value = (double)e.NewValue;
                // The cast truncates toward zero: with label "Zoom" and value 57.9 the caption
                // reads "Zoom 57%". Inside the callback CurrentValue already equals e.NewValue.
                slider.Button.Content = $"{slider._buttonLabel} {(int) slider.CurrentValue}%";
            }
        }

        #endregion

        #region ==ButtonLabel - Dependency Property

        public static readonly DependencyProperty ButtonLabelProperty =
            DependencyProperty.Register("ButtonLabel", typeof(string), typeof(SliderButton),
                new FrameworkPropertyMetadata(string.Empty, OnButtonLabelChanged));

        public string ButtonLabel
        {
            get => (string)GetValue(ButtonLabelProperty);
            set => SetValue(ButtonLabelProperty, value);
        }

        private static void OnButtonLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderButton slider = d as SliderButton;
            if(slider is not null)
            {
                // The cache is updated before the caption is built, so the caption uses the new
                // label with the current value.
                slider._buttonLabel = (string)e.NewValue;
                slider.Button.Content = $"{slider._buttonLabel} {(int) slider.CurrentValue}%";
            }
        }

        #endregion
    }
}
