/*
 * Code-behind that only loads the XAML-defined layout of this control.
 */
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public partial class ComboBoxAndLoadFile
{
    public ComboBoxAndLoadFile()
    {
        InitializeComponent();
    }
}
