/*
 * Code-behind whose constructor only loads the status bar's XAML-defined content.
 */
namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class StatusBar
    {
        public StatusBar()
        {
            InitializeComponent();
        }
    }
}
