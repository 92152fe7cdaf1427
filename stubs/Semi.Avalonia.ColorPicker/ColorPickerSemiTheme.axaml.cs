// Stand-in for Semi.Avalonia.ColorPicker (served only for Avalonia 12): the theme class.
using Avalonia.Markup.Xaml;
using Avalonia.Metadata;
using Avalonia.Styling;

[assembly: XmlnsDefinition("https://irihi.tech/semi", "Semi.Avalonia.ColorPicker")]

namespace Semi.Avalonia.ColorPicker;

public class ColorPickerSemiTheme : Styles
{
    public ColorPickerSemiTheme()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
