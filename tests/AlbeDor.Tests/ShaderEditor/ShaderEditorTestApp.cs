using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using AlbeDor.Tests.ShaderEditor;
using Splat;

[assembly: AvaloniaTestApplication(typeof(ShaderEditorTestApp))]
// One application for all tests: the player builds its bitmap on a timer 500 ms after it is made,
// which may be after its test has ended.
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]

namespace AlbeDor.Tests.ShaderEditor;

/// <summary>
/// The editor's view models run on Avalonia's UI thread (headless, drawn with Skia) with the
/// scheduler the editor's Program sets (UseReactiveUI). Their settings go to a temporary folder.
/// ReactiveUI is told it runs in a program: in a test runner it keeps the scheduler UseReactiveUI
/// sets for the UI thread only, and the player's timer would draw at once on its own thread, into
/// the frame a test is reading, instead of on the UI thread as in the editor.
/// </summary>
public class ShaderEditorTestApp : Application
{
    public static readonly string ConfigFolder =
        Path.Combine(Path.GetTempPath(), "AlbeDor.Tests.ShaderEditor", Guid.NewGuid().ToString("N"));

    public static AppBuilder BuildAvaloniaApp()
    {
        Directory.CreateDirectory(ConfigFolder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigFolder);
        ModeDetector.OverrideModeDetector(new InTheProgram());

        return AppBuilder.Configure<ShaderEditorTestApp>()
            .UseSkia()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
            .UseReactiveUI();
    }

    private sealed class InTheProgram : IModeDetector
    {
        public bool? InUnitTestRunner() => false;
    }
}
