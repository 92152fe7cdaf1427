/*
 * Hosts a text editor for GLSL source with TextMate highlighting that follows the application's
 * light or dark theme, and serves two view-model interactions: reporting the current selection and
 * jumping to a line. The constructor loads the markup, configures the editor and subscribes to
 * theme changes. Activation registers the interaction handlers and applies the current theme. A
 * class-level tunnelling wheel handler turns Ctrl+wheel into font zoom, and Escape drops the
 * selection while keeping the caret where it is.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Interactivity;
using Avalonia.Media;
using AvaloniaEdit.Document;
using AvaloniaEdit.Editing;
using AlbeDor.ShaderEditor.ViewModels;
using AlbeDor.ShaderEditor.ViewModels.TextService;
using ReactiveUI;
using ReactiveUI.Avalonia;

using TextMateSharp.Registry;

using System;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Disposables;

using AvaloniaEdit;
using AvaloniaEdit.CodeCompletion;
using AvaloniaEdit.Indentation.CSharp;
using AvaloniaEdit.TextMate;

using AlbeDor.ShaderEditor.Services.Settings;
using AlbeDor.ShaderEditor.Views.AvaloniaEdit;
using TextMateSharp.Grammars;


namespace AlbeDor.ShaderEditor.Views.Controls;

public partial class SourceEditorControl : ReactiveUserControl<SourceCodeViewModel>
{
    private TextEditor _editor;
    private TextMate.Installation _textMateInstallation;
    private GlslRegistryOptions _registryOptions;

    static SourceEditorControl()
    {
        // Tunnelling routing runs this handler before the editor's own scroll handling sees the
        // event, so a handled Ctrl+wheel zooms without also scrolling.
        PointerWheelChangedEvent
            .AddClassHandler<SourceEditorControl>((x, y) => x.MyPointerWheelChanged(y), RoutingStrategies.Tunnel);
    }

    public SourceEditorControl()
    {
        // The editor setup must come after the markup is loaded, because it looks up the Editor
        // control created by the markup.
        this.InitializeComponent(true);
        this.InitializeEditor();

        Application app = Avalonia.Application.Current;
        if (app != null)
        {
            // Reapplies the highlighting each time the application switches theme variant.
            app.ActualThemeVariantChanged += (sender, e) =>
            {
                this.UpdateEditorTheme();
            };
        }

        // Without a view model, no handlers are registered. The theme is also applied here so the
        // editor matches whatever variant is active at activation.
        this.WhenActivated((Action<IDisposable> disposables) =>
        {
            this.ViewModel?.GetSelectionInteraction.RegisterHandler(DoGetSelection);
            this.ViewModel?.GotoLineNumberInteraction.RegisterHandler(DoGotoLine);
            this.UpdateEditorTheme();
        });
    }

    private Task DoGotoLine(IInteractionContext<int, Unit> arg)
    {
        // The caret moves first, then the view scrolls so the target line is visible; the Unit
        // output only signals completion.
        this.Editor.TextArea.Caret.Line = arg.Input;
        this.Editor.ScrollToLine(arg.Input);
        arg.SetOutput(Unit.Default);
        return Task.CompletedTask;
    }

    private Task DoGetSelection(IInteractionContext<Unit, SelectionViewModel> arg)
    {
        Selection selection = _editor.TextArea.Selection;
        // An empty selection is reported as the caret line with zero columns and the flag set to
        // true.
        if (selection.IsEmpty)
        {
            SelectionViewModel emptySelection = new SelectionViewModel(_editor.TextArea.Caret.Line, 
                    0, 0, 0, true);
            arg.SetOutput(emptySelection);
            return Task.CompletedTask;
        }
        int startLine = selection.StartPosition.Line;
        int startCol = selection.StartPosition.Column;
        int endLine = selection.EndPosition.Line;
        int endCol = selection.EndPosition.Column;
        // normalise so regardless of dragging direction
        if (startLine > endLine || (startLine == endLine && startCol > endCol))
        {
            int tl = endLine;
            endLine = startLine;
            startLine = tl;
            int tc = endCol;
            endCol = startCol;
            startCol = tc;
        }
        // After the swap, start always comes before end: a drag from 5:3 back to 2:7 is reported
        // as 2:7 to 5:3.
        SelectionViewModel selectionViewModel = new SelectionViewModel(startLine,
               startCol, endLine, endCol, false);
       arg.SetOutput(selectionViewModel);
       return Task.CompletedTask;
    }

    private void InitializeEditor()
    {
        _editor = this.FindControl<TextEditor>(nameof(Editor));
        // Throws if the markup has no TextEditor named Editor.
        ArgumentNullException.ThrowIfNull(_editor);

        _editor.HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Visible;
        _editor.Background = Brushes.Transparent;

        _editor.ShowLineNumbers = true;
        _editor.Options.ConvertTabsToSpaces = true;

        _editor.TextArea.Background = Brushes.Transparent;
        _editor.TextArea.RightClickMovesCaret = true;

        _editor.Options.AllowToggleOverstrikeMode = true;

        _editor.Options.EnableTextDragDrop = true;
        _editor.Options.ShowBoxForControlCharacters = true;
        _editor.Options.HighlightCurrentLine = true;
        // Avalonia.AvaloniaEdit 11.2.0 has no CompletionAcceptAction option (and the editor opens
        // no completion window).
        // _editor.Options.CompletionAcceptAction = CompletionAcceptAction.DoubleTapped;

        _editor.TextArea.IndentationStrategy = new CSharpIndentationStrategy(_editor.Options);
    }

    protected void MyPointerWheelChanged(PointerWheelEventArgs e)
    {
        bool isControlPressed = e.KeyModifiers.HasFlag(KeyModifiers.Control);
        if (isControlPressed)
        {
            // Only sizes strictly between 6 and 32 are applied, so at size 31 a delta of +1 gives
            // 32, which is ignored and the size stays 31.
            double fontSize = _editor.FontSize + e.Delta.Y;
            if (fontSize > 6.0 && fontSize < 32.0)
            {
                _editor.FontSize = fontSize;
            }
        }

        // Without Ctrl the event stays unhandled, so normal scrolling still works.
        e.Handled = isControlPressed;
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            // Select(0, 0) also moves the caret to the start of the document, so the caret
            // position is saved here and restored afterwards.
            var pos = _editor.TextArea.Caret.Position;
            _editor.Select(0, 0);
            _editor.TextArea.Caret.Position = pos;
        }

        base.OnKeyUp(e);
    }

    private void UpdateEditorTheme()
    {
        ThemeName theme = ActualThemeVariantIsDark() ? ThemeName.DarkPlus : ThemeName.LightPlus;
        _registryOptions = new GlslRegistryOptions(theme);
        // The previous installation is disposed first, so only one highlighter stays attached
        // after repeated theme changes.
        _textMateInstallation?.Dispose();
        _textMateInstallation = _editor.InstallTextMate(_registryOptions, true);
        _textMateInstallation.SetGrammar("source.glsl");
    }

    private bool ActualThemeVariantIsDark()
    {
        var themeName = Avalonia.Application.Current?.ActualThemeVariant.Key as string;
        // Counts as dark unless the variant key equals "light" ignoring case; a missing
        // application or a non-string key also counts as dark.
        return themeName is null || !themeName.ToLower().Equals("light");
    }
}
