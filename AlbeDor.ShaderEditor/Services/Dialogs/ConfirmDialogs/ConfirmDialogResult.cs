namespace AlbeDor.ShaderEditor.Services.Dialogs.ConfirmDialogs;

/// <summary>
/// The answer of a confirm dialog; the dialog closes the DialogHost with one of these.
/// </summary>
public enum ConfirmDialogResult
{
    Yes,
    No,
    Cancel
}
