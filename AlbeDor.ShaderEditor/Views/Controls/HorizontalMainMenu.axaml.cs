using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace AlbeDor.ShaderEditor.Views.Controls;

public partial class HorizontalMainMenu : UserControl
{
    /// <summary>
    /// Styles, bindings and commands live in the paired .axaml; DataContext must be a
    /// MainViewModel.
    /// </summary>
    public HorizontalMainMenu()
    {
        // Loads the .axaml markup; child controls don't exist before this call.
        this.InitializeComponent();
    }
}
