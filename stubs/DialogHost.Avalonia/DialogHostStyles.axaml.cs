// Stand-in for DialogHost.Avalonia's DialogHostStyles (served only for Avalonia 12).
using Avalonia.Markup.Xaml;
using Avalonia.Styling;

namespace DialogHostAvalonia;

public class DialogHostStyles : Styles
{
    public DialogHostStyles()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
