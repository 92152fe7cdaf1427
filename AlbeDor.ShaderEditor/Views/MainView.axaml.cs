/*
 * Connects the view model's interactions (open file, save file, yes/no/cancel confirmation,
 * notifications) to a dialog service built on the hosting top level once the view is activated. It
 * also keeps a separate shader preview window whose visibility follows the PreviewVisibility
 * toggle. Closing the preview only hides it unless the top level has already closed. Closing the
 * parent window is cancelled, and the process exits only if the view model's dirty check returns
 * true. Double-clicking an error row runs the view model's error command with the parsed line
 * number, and Escape switches back to the document tab.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables.Fluent;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Markup.Xaml.Converters;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using ReactiveUI.Avalonia;
using Avalonia.Styling;
using DialogHostAvalonia;
using AlbeDor.ShaderEditor.Services.Dialogs;
using AlbeDor.ShaderEditor.Services.Dialogs.ConfirmDialogs;
using AlbeDor.ShaderEditor.ViewModels;
using ReactiveUI;
using Avalonia.Controls.Primitives;
using AlbeDor.ShaderEditor.Views.Controls;
using DataGridColumn = Avalonia.Controls.DataGridColumn;
using DataGridTextColumn = Avalonia.Controls.DataGridTextColumn;

namespace AlbeDor.ShaderEditor.Views;

public partial class MainView : ReactiveUserControl<MainViewModel>
{
    /// <summary>
    /// These three fields stay unset until the view is activated, so handlers that use them only
    /// work after activation.
    /// </summary>
    private TopLevel _topLevel = null!;

    private DialogService _dialogService = null!;

    private ShaderPreviewWindow _shaderPreviewWindow = null!;
    
    public MainView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // TopLevel can be resolved only once the control is attached to a visual tree, which
            // is why this runs inside WhenActivated rather than in the constructor.
            _topLevel = TopLevel.GetTopLevel(this)!;
            _dialogService = new DialogService(_topLevel);

            // The preview window shares this view's ViewModel as its DataContext, and a new one is
            // created on each activation.
            _shaderPreviewWindow = new ShaderPreviewWindow
            {
                DataContext = ViewModel,
                Width = 800,
                Height = 600
            };

            if (ViewModel != null)
            {
                ViewModel.OpenFileInteraction.RegisterHandler(DoOpenFileInteraction);
            }

            if (ViewModel != null)
            {
                ViewModel.SaveFileInteraction.RegisterHandler(DoSaveFileInteraction);
            }

            if (ViewModel != null)
            {
                ViewModel.ConfirmYesNoCancelInteraction.RegisterHandler(DoConfirmYesNoCancelDialog);
            }

            if (ViewModel != null)
            {
                ViewModel.ShowNotificationInteraction.RegisterHandler(DoShowNotification);
            }
            
            this.WhenAnyValue(x => x.ViewModel!.SourceCode)
                .WhereNotNull()
                .Do(_ => DocumentTabItem.IsSelected = true)
                .Subscribe();
            
            // IsChecked is a nullable bool, so an unset (null) toggle keeps the preview hidden.
            this.WhenAnyValue(x => x.PreviewVisibility.IsChecked)
                .Do(enable => _shaderPreviewWindow.IsVisible = enable == true)
                .Subscribe()
                .DisposeWith(d);
            
            // Both handlers capture this flag. It tells a real shutdown (top level closed) apart
            // from the user closing only the preview window.
            bool close = false;
            if (_topLevel != null)
            {
                _topLevel.Closed += (_, _) => { close = true; _shaderPreviewWindow?.Close(); };
            }
            _shaderPreviewWindow.Closing += (_, args) =>
            {
                // For example, clicking the preview's close button while the main window is open
                // cancels the close and unchecks the toggle, which hides the window through the
                // subscription above.
                if (!close)
                {
                    args.Cancel = true;
                    PreviewVisibility.IsChecked = false;
                }
            };

            // The closing guard is attached only when this view is the direct content of a Window.
            if (Parent is Window window)
            {
                window.Closing += WindowOnClosing;
            }
        });

        this.KeyUp += (sender, args) =>
        {
            // Escape does nothing when the document tab is already selected.
            if (args.Key == Avalonia.Input.Key.Escape && !DocumentTabItem.IsSelected)
            {
                DocumentTabItem.IsSelected = true;
            }
        };
    }

    private async void WindowOnClosing(object? sender, WindowClosingEventArgs e)
    {
        // The close is cancelled before the await because the event cannot wait for the dialog.
        // Shutdown then happens through Environment.Exit, and if the check returns false the
        // window stays open.
        e.Cancel = true;
        // If there is no current shader, the name part of the message is empty.
        var message = "The '" + ViewModel?.CurrentShader?.Name + "' has been modified. Save it before exit?";
        if (await ViewModel!.CheckIsDirtyAndSave(message))
        {
            ViewModel?.Dispose();
            Environment.Exit(0);
        }
    }

    private async Task DoShowNotification(IInteractionContext<(string, NotificationType), bool> arg)
    {
        _dialogService.ShowNotification(arg.Input.Item1, arg.Input.Item2);
        // The output is always true, whatever the notification shows.
        arg.SetOutput(true);
    }

    private async Task DoOpenFileInteraction(IInteractionContext<string, IStorageFile?> arg)
    {
        var result = await _dialogService.OpenFileDialog(arg.Input);
        arg.SetOutput(result);
    }

    private async Task DoSaveFileInteraction(IInteractionContext<string, IStorageFile?> arg)
    {
        var file = await _dialogService.SaveFileDialog(arg.Input);
        
        arg.SetOutput(file);
    }

    private async Task DoConfirmYesNoCancelDialog(IInteractionContext<(string,string), ConfirmDialogResult?> arg)
    {
        var result = await _dialogService.ConfirmYesNoCancelDialog(arg.Input.Item1, arg.Input.Item2);
        arg.SetOutput(result);
    }

    private async void DataGrid_OnCellPointerPressed(object? sender, DataGridCellPointerPressedEventArgs e)
    {
        // Only a click count of exactly 2 counts; a third rapid click reports 3 and is ignored.
        if (e.PointerPressedEventArgs.ClickCount == 2)
        {
            // LineNumber is a string, so rows whose value does not parse as an integer are
            // skipped.
            if (e.Row.DataContext is AlbeDor.ShaderEffects.LCShaders.LCShaderError error &&
                int.TryParse(error.LineNumber, out var line) &&
                ViewModel?.ClickActionErrorCommand != null)
            {
                await ViewModel?.ClickActionErrorCommand?.Execute(line)!;
            }
        }
    }
}
