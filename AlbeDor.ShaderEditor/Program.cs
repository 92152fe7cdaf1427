using Avalonia;
using Avalonia.ReactiveUI;
using System;

namespace AlbeDor.ShaderEditor;

internal sealed class Program
{
    /// <summary>
    /// An optional first argument is a shader file to open (MainViewModel reads it).
    /// </summary>
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp()
        .StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace()
            .UseReactiveUI();
}
