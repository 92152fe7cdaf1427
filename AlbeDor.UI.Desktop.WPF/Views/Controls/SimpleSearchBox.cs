/*
 * A search box whose SearchString binds two-way by default and pushes each edit to its source at
 * once. The clear button empties SearchString, which reaches the bound source the same way.
 * Watermark is a plain string property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class SimpleSearchBox : UserControl
    {
        /// <summary>
        /// With the PropertyChanged trigger, each keystroke updates the bound source instead of
        /// waiting for focus to leave.
        /// </summary>
        public static readonly DependencyProperty SearchStringProperty = DependencyProperty.Register(
            "SearchString", typeof(string), typeof(SimpleSearchBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            {
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            "Watermark", typeof(string), typeof(SimpleSearchBox), new PropertyMetadata(string.Empty));

        public SimpleSearchBox()
        {
            InitializeComponent();
        }

        public string SearchString
        {
            get => (string)GetValue(SearchStringProperty);
            set => SetValue(SearchStringProperty, value);
        }

        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        private void ClearButtonClick(object sender, RoutedEventArgs e)
        {
            SearchString = string.Empty;
        }
    }
}
