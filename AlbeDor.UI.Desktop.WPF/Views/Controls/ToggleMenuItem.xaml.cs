/*
 * Defines a user control carrying two dependency properties, a boolean IsCheck and a string Text,
 * so markup or bindings can set and observe them. Beyond registering them and loading the XAML,
 * the code-behind adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class ToggleMenuItem : UserControl
    {
        public ToggleMenuItem()
        { 
            InitializeComponent();
        }

        public bool IsCheck
        {
            get { return (bool)GetValue(IsCheckProperty); }
            set { SetValue(IsCheckProperty, value); }
        }
        /// <summary>
        /// Registered with default false, so an unset control reads as unchecked.
        /// </summary>
        public static readonly DependencyProperty IsCheckProperty =
            DependencyProperty.Register("IsCheck", typeof(bool), typeof(ToggleMenuItem),
                new FrameworkPropertyMetadata(false));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ToggleMenuItem),
                new FrameworkPropertyMetadata("111"));
    }
}
