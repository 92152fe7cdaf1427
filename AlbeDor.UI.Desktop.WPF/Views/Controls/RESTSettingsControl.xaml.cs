/*
 * Code-behind for the REST settings control; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public partial class RESTSettingsControl
{
    public RESTSettingsControl()
    {
        InitializeComponent();
    }
}
