/*
 * Code-behind that only loads the XAML-defined layout of the composite color view.
 */
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public partial class CompositeColorView
{
    public CompositeColorView()
    {
        InitializeComponent();
    }
}
