/*
 * Restores the preview window's position, client size and maximized flag from
 * LayoutManager.Instance, then writes changes back to it as the user resizes, maximizes or moves
 * the window. Size/state changes and position changes are each throttled by 300 ms and handled on
 * the main thread scheduler.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using AlbeDor.ShaderEditor.Services.Settings;
using ReactiveUI;

namespace AlbeDor.ShaderEditor.Views;

public partial class ShaderPreviewWindow : Window
{
    private readonly LayoutManager _layoutSettings;
    public ShaderPreviewWindow()
    {
        InitializeComponent();
        _layoutSettings = LayoutManager.Instance;

        ExtendClientAreaToDecorationsHint = true;
        ExtendClientAreaChromeHints = Avalonia.Platform.ExtendClientAreaChromeHints.PreferSystemChrome;
        ExtendClientAreaTitleBarHeightHint = -1;
        ShowInTaskbar = true;

        // Runs before the subscriptions below, so the first values WhenAnyValue reports are the
        // restored layout.
        InitLayout();

        // Throttle emits only after 300 ms without further change, so a drag-resize saves once
        // with the final state and size.
        this.WhenAnyValue(x => x.WindowState, x => x.ClientSize)
            .Throttle(TimeSpan.FromMilliseconds(300))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(s =>
            {
                SaveLayout(s.Item1, s.Item2);
            })
            .Subscribe();

        Observable.FromEventPattern<EventHandler<PixelPointEventArgs>, PixelPointEventArgs>(
                handler => PositionChanged += handler,
                handler => PositionChanged -= handler)
            .Throttle(TimeSpan.FromMilliseconds(300))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(args =>
            {
                // ObserveOn moves this back to the UI thread, where SaveLayout reads the window's
                // current WindowState.
                SaveLayout(args.EventArgs.Point);
            })
            .Subscribe();
    }

    private void InitLayout()
    {
        Position = _layoutSettings.PreviewLocation;
        ClientSize = _layoutSettings.PreviewSize;
        WindowState = _layoutSettings.PreviewIsMaximized ? WindowState.Maximized : WindowState.Normal;
    }

    private void SaveLayout(WindowState state, Size size)
    {
        // While maximized only the flag is stored, so PreviewSize keeps the last normal size; a
        // minimized state stores nothing.
        if (state == WindowState.Maximized)
        {
            _layoutSettings.PreviewIsMaximized = true;
        }
        else if (state != WindowState.Minimized)
        {
            _layoutSettings.PreviewIsMaximized = false;
            _layoutSettings.PreviewSize = size;
        }
    }

    private void SaveLayout(PixelPoint point)
    {
        // Position events fired while maximized or minimized are ignored, keeping the last normal
        // screen location.
        if (WindowState != WindowState.Maximized && WindowState != WindowState.Minimized)
        {
            _layoutSettings.PreviewLocation = point;
        }
    }
}
