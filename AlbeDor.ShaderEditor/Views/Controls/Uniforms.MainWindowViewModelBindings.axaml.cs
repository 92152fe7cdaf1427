/*
 * Code-behind for a user control whose buttons, when clicked, copy their text content to the
 * clipboard of the window hosting the control.
 */
using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace AlbeDor.ShaderEditor.Views.Controls;

public partial class Uniforms : UserControl
{
    public Uniforms()
    {
        InitializeComponent();
    }

    private async void Button_OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender is ContentControl button)
        {
            IClipboard? clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
            // Without a hosting window there is no clipboard, so the click is silently ignored.
            if (clipboard != null)
            {
                if (button.Content is string s) await clipboard.SetTextAsync(s);
            }
        }
    }

}
