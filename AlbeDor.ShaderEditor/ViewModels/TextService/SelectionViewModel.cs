/*
 * Selection line and column bounds, plus a flag for an empty selection.
 */
namespace AlbeDor.ShaderEditor.ViewModels.TextService;

public record SelectionViewModel(
    int LineStart,
    int ColumnStart,
    int LineEnd,
    int ColumnEnd,
    bool IsEmpty);
