/*
 * Avalonia user control whose constructor loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace AlbeDor.ShaderEditor.Views.Controls;

public partial class RecentlyFilesControl : UserControl
{
    public RecentlyFilesControl()
    {
        // Builds the XAML content; must run before using child controls.
        InitializeComponent();
    }
}
