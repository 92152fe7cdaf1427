// Stand-in for DialogHost.Avalonia (served only for Avalonia 12): a ContentControl that lays an
// overlay with one dialog over its content. Show puts the content in the overlay and completes
// with the parameter the dialog is closed with (CloseDialogCommand), or null on a click away.
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace DialogHostAvalonia;

public class DialogHost : ContentControl
{
    public static readonly StyledProperty<bool> CloseOnClickAwayProperty =
        AvaloniaProperty.Register<DialogHost, bool>(nameof(CloseOnClickAway));

    public static readonly StyledProperty<bool> IsOpenProperty =
        AvaloniaProperty.Register<DialogHost, bool>(nameof(IsOpen));

    public static readonly StyledProperty<object?> DialogContentProperty =
        AvaloniaProperty.Register<DialogHost, object?>(nameof(DialogContent));

    private static readonly List<DialogHost> LoadedInstances = new();

    private TaskCompletionSource<object?>? _result;
    private Control? _overlay;

    public DialogHost()
    {
        CloseDialogCommand = new CloseCommand(this);
    }

    public bool CloseOnClickAway
    {
        get => GetValue(CloseOnClickAwayProperty);
        set => SetValue(CloseOnClickAwayProperty, value);
    }

    public bool IsOpen
    {
        get => GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    public object? DialogContent
    {
        get => GetValue(DialogContentProperty);
        set => SetValue(DialogContentProperty, value);
    }

    /// <summary>Closes the open dialog; its parameter is the result of Show.</summary>
    public ICommand CloseDialogCommand { get; }

    /// <summary>Shows the content in the first loaded DialogHost.</summary>
    public static Task<object?> Show(object content)
    {
        var host = LoadedInstances.FirstOrDefault()
                   ?? throw new InvalidOperationException("No loaded DialogHost to show a dialog in.");
        return host.ShowCore(content);
    }

    private Task<object?> ShowCore(object content)
    {
        if (IsOpen)
            throw new InvalidOperationException("The DialogHost is already open.");
        _result = new TaskCompletionSource<object?>();
        DialogContent = content;
        IsOpen = true;
        return _result.Task;
    }

    private void Close(object? parameter)
    {
        var result = _result;
        _result = null;
        IsOpen = false;
        DialogContent = null;
        result?.TrySetResult(parameter);
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        LoadedInstances.Add(this);
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        LoadedInstances.Remove(this);
        base.OnUnloaded(e);
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        if (_overlay is not null)
            _overlay.PointerPressed -= OverlayOnPointerPressed;
        _overlay = e.NameScope.Find<Control>("PART_Overlay");
        if (_overlay is not null)
            _overlay.PointerPressed += OverlayOnPointerPressed;
    }

    private void OverlayOnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only a press on the overlay itself, not inside the dialog, is a click away.
        if (CloseOnClickAway && ReferenceEquals(e.Source, _overlay))
            Close(null);
    }

    private sealed class CloseCommand(DialogHost host) : ICommand
    {
        public event EventHandler? CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object? parameter) => true;
        public void Execute(object? parameter) => host.Close(parameter);
    }
}
