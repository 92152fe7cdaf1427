// Stand-in for Semi.Avalonia.AvaloniaEdit (served by no registry for either Avalonia line): the
// theme class.
using Avalonia.Markup.Xaml;
using Avalonia.Metadata;
using Avalonia.Styling;

[assembly: XmlnsDefinition("https://irihi.tech/semi", "Semi.Avalonia.AvaloniaEdit")]

namespace Semi.Avalonia.AvaloniaEdit;

public class AvaloniaEditSemiTheme : Styles
{
    public AvaloniaEditSemiTheme()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
