/*
 * Code-behind for a user control; its constructor only builds the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class StreamingSettingsControl : UserControl
    {
        public StreamingSettingsControl()
        {
            InitializeComponent();
        }
    }
}
