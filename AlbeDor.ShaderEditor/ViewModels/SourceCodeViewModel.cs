/*
 * Holds shader source in an AvaloniaEdit TextDocument with new, dirty and filename state, and
 * saves it to a file. Comment toggling asks the view for the selection through an interaction,
 * then toggles "//" either on line LineStart alone or on each selected line. Line jumps are also
 * forwarded to the view, so both interactions need handlers registered by the view before these
 * commands run.
 */
using System.Reactive;

using AvaloniaEdit.Document;

using AlbeDor.ShaderEditor.ViewModels.TextService;

using ReactiveUI.SourceGenerators;

namespace AlbeDor.ShaderEditor.ViewModels;

public partial class SourceCodeViewModel : ViewModelBase
{
  public Interaction<Unit, SelectionViewModel>  GetSelectionInteraction
      => _getSelectionInteraction;

  public Interaction<int, Unit>                 GotoLineNumberInteraction
      => _gotoLineNumberInteraction;

  #region Group: Protected Fields

  [Reactive(SetModifier = AccessModifier.Protected)]
  private TextDocument _documentText = null!;   // Initialized in constructor

  [Reactive]
  private bool _isNew;

  [Reactive]
  private bool _isDirty;

  [Reactive]
  private string _filename;

  #endregion
  #region Group: Others

  private readonly   Interaction<Unit, SelectionViewModel>  _getSelectionInteraction  = new();
  private readonly   Interaction<int,  Unit>                    _gotoLineNumberInteraction = new();

  #endregion


  public SourceCodeViewModel(
      string                      sourceCode,
      string                      filename = "")
  {
    _filename = filename;
    DocumentText = new(sourceCode);
  }

  /// <summary>
  /// Writes the whole text to filename, replacing any existing file, and clears IsDirty and IsNew
  /// only after the write completes, so a failed write leaves both flags unchanged.
  /// </summary>
  public async Task Save(string filename)
  {
    if (DocumentText?.Text is null)
      return;
    await using var writer = new StreamWriter(filename);
    await writer.WriteAsync(DocumentText.Text);
    IsDirty = false;
    IsNew = false;
  }

  private const string CommentString = "//";

  [ReactiveCommand]
  private async Task GotoLineNumber(int lineNumber)
  {
    await GotoLineNumberInteraction.Handle(lineNumber);
  }

  [ReactiveCommand]
  private async Task ToggleComment()
  {
    var  selection  = await GetSelectionInteraction.Handle(Unit.Default);
    if (selection.IsEmpty)
      ToggleSingleLineComment(selection.LineStart);
    else
      ToggleSelectedComment(selection);
  }

  private void  ToggleSelectedComment(SelectionViewModel selection)
  {
    // LineStart is 1-based and LineEnd serves as an exclusive 0-based end, so the range covers
    // lines LineStart through LineEnd; for 3 and 5, indices 2, 3 and 4.
    var  indexStart  = selection.LineStart - 1;
    var  indexEnd    = selection.LineEnd;
    var  linesValue  = DocumentText.Lines
        .Skip(indexStart)
        .Take(indexEnd - indexStart)
        .Select(x => DocumentText.Text.Substring(x.Offset, x.Length))
        .ToList();
    // Comments are added unless every line already starts with "//" after trimming, so a mixed
    // selection gets commented.
    var  isCommentNeeded  = !linesValue.All(x => x.Trim().StartsWith(CommentString));
    // Empty lines count as int.MaxValue so they don't pull the minimum to zero; with indents 4 and
    // 2, "//" goes at column 2 of each line.
    var  minimalIndent    = linesValue
        .Select(x => x.Length == 0
            ? int.MaxValue
            : x.Length - x.TrimStart().Length)
        .Min();
    if (minimalIndent == int.MaxValue)
      minimalIndent = 0;

    DocumentText.BeginUpdate();
    for (var index = indexStart; index < indexEnd; index++)
    {
      // Each line is fetched afresh because earlier edits shift offsets, while linesValue keeps
      // the text from before editing.
      var line  = DocumentText.Lines[index];
      // An empty line gets "//" preceded by minimalIndent spaces, so it lines up with the
      // non-empty lines.
      if (isCommentNeeded)
        DocumentText.Insert(
            line.Offset + (line.Length == 0 ? 0 : minimalIndent),
            CommentString.PadLeft(line.Length == 0 ? 2 + minimalIndent : 0, ' '));
      else
      {
        var  commentIndex  = DocumentText.Text
            .AsSpan()
            .Slice(line.Offset, line.Length)
            .IndexOf(CommentString.AsSpan());
        // If the line contains _only_ a comment, clear the whole line.
        if (string.IsNullOrWhiteSpace(linesValue[index - indexStart].Replace(CommentString, "")))
          DocumentText.Replace(line.Offset, line.Length, "");
        else
          DocumentText.Replace(line.Offset + commentIndex, 2, "");
      }
    }
    DocumentText.EndUpdate();
  }

  private void  ToggleSingleLineComment(int lineNumber)
  {
    if (lineNumber < 1)
      return;
    // We skip the case where lineNumber > lines.length
    var  startOffset  = DocumentText.Lines[lineNumber - 1].Offset;
    var  lineLength   = DocumentText.Lines[lineNumber - 1].Length;
    var  lineSpan     = DocumentText.Text.AsSpan().Slice(startOffset, lineLength);

    // An already commented line loses its first "//", keeping its indentation.
    if (lineSpan.Trim().StartsWith(CommentString))
    {
      var  commentIndex  = lineSpan
          .IndexOf(CommentString.AsSpan());
      if (commentIndex != -1)
        DocumentText.Replace(startOffset + commentIndex, 2, "");
      return;
    }
    if (lineSpan.Trim().StartsWith("/*"))
    {
      var  startIndex  = lineSpan.IndexOf("/*".AsSpan());
      var  endIndex    = lineSpan.IndexOf("*/".AsSpan());
      if (startIndex != -1 && endIndex != -1)
      {
        DocumentText.BeginUpdate();
        DocumentText.Replace(startOffset + endIndex  , 2, ""); // The end   blocking symbol is at index #2
        DocumentText.Replace(startOffset + startIndex, 2, ""); // The start blocking symbol is at index #1
        DocumentText.EndUpdate();
      }
      return;
    }

    // Otherwise "//" goes after the leading whitespace, e.g. at offset 4 after four spaces.
    var  startCommentIndex  = lineLength - lineSpan.TrimStart().Length;
    DocumentText.Insert(
        startOffset + startCommentIndex,
        ShaderEditor.ViewModels.SourceCodeViewModel.CommentString);
  }
}
