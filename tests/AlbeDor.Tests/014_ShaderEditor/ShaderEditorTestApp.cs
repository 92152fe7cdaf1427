using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using AlbeDor.Tests.ShaderEditor;

[assembly: AvaloniaTestApplication(typeof(ShaderEditorTestApp))]
// One application for all tests: the player builds its bitmap on a timer 500 ms after it is made,
// which may be after its test has ended.
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]

namespace AlbeDor.Tests.ShaderEditor;

/// <summary>
/// The editor's view models run on Avalonia's UI thread (headless, drawn with Skia) with the
/// scheduler the editor's Program sets (UseReactiveUI). Their settings go to a temporary folder.
/// </summary>
public class ShaderEditorTestApp : Application
{
    public static readonly string ConfigFolder =
        Path.Combine(Path.GetTempPath(), "AlbeDor.Tests.ShaderEditor", Guid.NewGuid().ToString("N"));

    public static AppBuilder BuildAvaloniaApp()
    {
        Directory.CreateDirectory(ConfigFolder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigFolder);

        return AppBuilder.Configure<ShaderEditorTestApp>()
            .UseSkia()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
            .UseReactiveUI();
    }
}
