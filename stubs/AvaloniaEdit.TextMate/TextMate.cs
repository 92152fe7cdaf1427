// Stand-in for AvaloniaEdit.TextMate (served only for Avalonia 12): installs TextMate highlighting on
// an AvaloniaEdit TextEditor with TextMateSharp. The grammar comes from the registry options, the
// colours from their theme; lines are tokenized in order and each token gets its theme colour.
using Avalonia.Media;
using Avalonia.Media.Immutable;
using AvaloniaEdit.Document;
using AvaloniaEdit.Rendering;
using TextMateSharp.Grammars;
using TextMateSharp.Registry;
using TextMateSharp.Themes;
using FontStyle = TextMateSharp.Themes.FontStyle;

namespace AvaloniaEdit.TextMate;

public static class TextMate
{
    /// <summary>
    /// initCurrentDocument is ignored in this stub, which attaches to whatever document the editor
    /// shows when a line is first coloured; the real method uses the flag to decide whether to set
    /// up the current document at once.
    /// </summary>
    public static Installation InstallTextMate(this TextEditor editor, IRegistryOptions registryOptions,
        bool initCurrentDocument = true)
    {
        return new Installation(editor, registryOptions);
    }

    public class Installation : IDisposable
    {
        private readonly TextEditor _editor;
        private readonly Registry _registry;
        private readonly Colorizer _colorizer;

        public Installation(TextEditor editor, IRegistryOptions registryOptions)
        {
            _editor = editor;
            _registry = new Registry(registryOptions);

            // One installation per editor: a new one (e.g. for another theme) replaces the last.
            var transformers = editor.TextArea.TextView.LineTransformers;
            foreach (var old in transformers.OfType<Colorizer>().ToList())
                transformers.Remove(old);

            _colorizer = new Colorizer(_registry.GetTheme());
            transformers.Add(_colorizer);
        }

        public void SetGrammar(string scopeName)
        {
            _colorizer.SetGrammar(_registry.LoadGrammar(scopeName));
            _editor.TextArea.TextView.Redraw();
        }

        /// <summary>
        /// This only takes the colorizer out of the view, and its Changed handler stays on the last
        /// document; the real installation also disposes its document model.
        /// </summary>
        public void Dispose()
        {
            _editor.TextArea.TextView.LineTransformers.Remove(_colorizer);
        }
    }

    private sealed class Colorizer : DocumentColorizingTransformer
    {
        private static readonly TimeSpan TokenizeTimeLimit = TimeSpan.FromMilliseconds(500);

        private readonly Theme _theme;
        private readonly Dictionary<int, IBrush> _brushes = new();
        // The grammar state at the start of each line (index = line number - 1).
        private readonly List<IStateStack?> _lineStates = new();
        private IGrammar? _grammar;
        private TextDocument? _document;

        public Colorizer(Theme theme)
        {
            _theme = theme;
        }

        public void SetGrammar(IGrammar? grammar)
        {
            _grammar = grammar;
            _lineStates.Clear();
        }

        /// <summary>
        /// Lines are tokenized on the UI thread as they are drawn, each within the time limit,
        /// whereas the real package tokenizes in the background through a TextMate model.
        /// </summary>
        protected override void ColorizeLine(DocumentLine line)
        {
            if (_grammar is null)
                return;

            var document = CurrentContext.Document;
            if (!ReferenceEquals(document, _document))
            {
                if (_document is not null)
                    _document.Changed -= DocumentOnChanged;
                _document = document;
                _document.Changed += DocumentOnChanged;
                _lineStates.Clear();
            }

            if (_lineStates.Count == 0)
                _lineStates.Add(null);

            // States of the lines above are filled in order; a line's state is the one its
            // predecessor ends with.
            while (_lineStates.Count < line.LineNumber)
            {
                var previous = document.GetLineByNumber(_lineStates.Count);
                _lineStates.Add(Tokenize(document, previous, _lineStates[^1]).RuleStack);
            }

            var result = Tokenize(document, line, _lineStates[line.LineNumber - 1]);
            if (_lineStates.Count == line.LineNumber)
                _lineStates.Add(result.RuleStack);

            foreach (var token in result.Tokens)
            {
                var start = Math.Min(token.StartIndex, line.Length);
                var end = Math.Min(token.EndIndex, line.Length);
                if (end <= start)
                    continue;

                var foreground = -1;
                var fontStyle = FontStyle.NotSet;
                foreach (var rule in _theme.Match(token.Scopes))
                {
                    if (foreground == -1 && rule.foreground > 0)
                        foreground = rule.foreground;
                    if (fontStyle == FontStyle.NotSet && rule.fontStyle > 0)
                        fontStyle = rule.fontStyle;
                }

                if (foreground == -1 && fontStyle == FontStyle.NotSet)
                    continue;

                var brush = foreground == -1 ? null : GetBrush(foreground);
                ChangeLinePart(line.Offset + start, line.Offset + end, element =>
                {
                    if (brush is not null)
                        element.TextRunProperties.SetForegroundBrush(brush);
                    // Only italic and bold reach the typeface; underline and strikethrough from
                    // the theme are dropped, which the real transformer draws as text decorations.
                    if (fontStyle != FontStyle.NotSet)
                    {
                        var typeface = element.TextRunProperties.Typeface;
                        element.TextRunProperties.SetTypeface(new Typeface(typeface.FontFamily,
                            fontStyle.HasFlag(FontStyle.Italic) ? Avalonia.Media.FontStyle.Italic : typeface.Style,
                            fontStyle.HasFlag(FontStyle.Bold) ? FontWeight.Bold : typeface.Weight));
                    }
                });
            }
        }

        private ITokenizeLineResult Tokenize(TextDocument document, DocumentLine line, IStateStack? state)
        {
            return _grammar!.TokenizeLine(document.GetText(line.Offset, line.Length), state, TokenizeTimeLimit);
        }

        private IBrush GetBrush(int colorId)
        {
            if (!_brushes.TryGetValue(colorId, out var brush))
            {
                brush = Color.TryParse(_theme.GetColor(colorId), out var color)
                    ? new ImmutableSolidColorBrush(color)
                    : Brushes.Transparent;
                _brushes[colorId] = brush;
            }
            return brush;
        }

        private void DocumentOnChanged(object? sender, DocumentChangeEventArgs e)
        {
            // States from the changed line on are no longer known.
            if (_document is null)
                return;
            var lineIndex = _document.GetLineByOffset(Math.Min(e.Offset, _document.TextLength)).LineNumber - 1;
            if (lineIndex + 1 < _lineStates.Count)
                _lineStates.RemoveRange(lineIndex + 1, _lineStates.Count - lineIndex - 1);
        }
    }
}
