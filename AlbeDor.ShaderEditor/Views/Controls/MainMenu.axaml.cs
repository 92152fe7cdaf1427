/*
 * Menu control whose generated command flips the application between light and dark themes.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using ReactiveUI.SourceGenerators;
using Semi.Avalonia;
using System.Reactive;

namespace AlbeDor.ShaderEditor.Views.Controls;

public partial class MainMenu : UserControl
{
    [ReactiveCommand]
    private void ToggleTheme()
    {
        var app = Avalonia.Application.Current;
        if (app == null) return;

        var current = app.ActualThemeVariant;
        // Reads the actual rather than requested variant, so a theme that follows the system is
        // flipped from whatever it currently shows.
        app.RequestedThemeVariant = (current == ThemeVariant.Dark)
            ? ThemeVariant.Light
            : ThemeVariant.Dark;
        // Stops following the system theme, keeping this explicit choice.
        app.UnregisterFollowSystemTheme();
    }

    public bool IsDark { get; set; }

    public MainMenu()
    {
        InitializeComponent();
        // Set once here; toggling the theme does not update it.
        IsDark = Avalonia.Application.Current?.ActualThemeVariant == ThemeVariant.Dark;
    }
}
