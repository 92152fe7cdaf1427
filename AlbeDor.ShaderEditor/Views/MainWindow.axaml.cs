/*
 * Restores the window's position, size and maximized state from the shared LayoutManager instance,
 * then keeps that instance updated as the user moves or resizes the window. State and size
 * changes, and position changes, each go through a 300 ms throttle and are handled on the UI
 * thread by one of two SaveLayout overloads. Minimized states are ignored, and size and position
 * are recorded only for a normal window, so a maximized window keeps its last normal bounds.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using ReactiveUI;
using AlbeDor.ShaderEditor.Services.Settings;
using AlbeDor.ShaderEditor.ViewModels;
using System.Reactive;
using System.Reactive.Linq;

namespace AlbeDor.ShaderEditor.Views;

public partial class MainWindow : Window
{
    private LayoutManager _layoutSettings;

    public MainWindow()
    {
        InitializeComponent();
        _layoutSettings = LayoutManager.Instance;

        ExtendClientAreaToDecorationsHint = true;
        ExtendClientAreaChromeHints = ExtendClientAreaChromeHints.PreferSystemChrome;
        ExtendClientAreaTitleBarHeightHint = -1;
        // Runs before the subscriptions below are created, so the restored values are already set
        // when they first observe the window.
        InitLayout();

        // 当窗口尺寸改变的时候，保存窗口布局参数
        this.WhenAnyValue(x => x.WindowState, x => x.ClientSize)
            .Throttle(TimeSpan.FromMilliseconds(300))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(s => SaveLayout(s.Item1, s.Item2))
            .Subscribe();

        // 当窗口位置改变的时候，保存窗口布局参数
        Observable.FromEventPattern<PixelPointEventArgs>(h => PositionChanged += h, h => PositionChanged -= h)
            .Throttle(TimeSpan.FromMilliseconds(300))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(args => SaveLayout(args.EventArgs.Point))
            .Subscribe();
    }

    private void InitLayout()
    {
        Position = _layoutSettings.Location;
        ClientSize = _layoutSettings.Size;
        WindowState = _layoutSettings.IsMaximized ? WindowState.Maximized: WindowState.Normal;
    }

    private void SaveLayout(WindowState state, Avalonia.Size size)
    {
        // Maximizing only sets the flag and leaves the stored size as the last normal size, so the
        // normal size is not replaced by the maximized size.
        if (state == WindowState.Maximized)
        {
            _layoutSettings.IsMaximized = true;
        }
        else if (state != WindowState.Minimized)
        {
            _layoutSettings.IsMaximized = false;
            _layoutSettings.Size = size;
        }
    }

    private void SaveLayout(PixelPoint point)
    {
        // Position changes while maximized or minimized are ignored so they never overwrite the
        // normal-window location.
        if (WindowState != WindowState.Maximized && WindowState != WindowState.Minimized)
        {
            _layoutSettings.Location = point;
        }
    }
}
