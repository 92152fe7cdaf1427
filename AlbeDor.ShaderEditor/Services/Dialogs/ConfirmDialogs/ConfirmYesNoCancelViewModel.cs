using AlbeDor.ShaderEditor.ViewModels;

namespace AlbeDor.ShaderEditor.Services.Dialogs.ConfirmDialogs;

/// <summary>
/// Shown by the ConfirmYesNoCancel view inside the DialogHost.
/// </summary>
public class ConfirmYesNoCancelViewModel : ViewModelBase
{
    public ConfirmYesNoCancelViewModel(string title, string message)
    {
        Title = title;
        Message = message;
    }

    public string Title { get; }

    public string Message { get; }
}
