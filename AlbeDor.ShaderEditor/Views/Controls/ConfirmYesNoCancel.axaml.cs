using Avalonia.Controls;

namespace AlbeDor.ShaderEditor.Views.Controls;

/// <summary>
/// Asks Yes / No / Cancel; each button closes the DialogHost with its ConfirmDialogResult.
/// </summary>
public partial class ConfirmYesNoCancel : UserControl
{
    public ConfirmYesNoCancel()
    {
        InitializeComponent();
    }
}
