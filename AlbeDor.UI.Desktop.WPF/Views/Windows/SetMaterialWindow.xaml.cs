/*
 * Code-behind of the material dialog marked with DialogOf for SetMaterialDialogVM, passing
 * blockName to the base.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;
namespace AlbeDor.UI.Desktop.WPF.Views.Windows;

[DialogOf(typeof(SetMaterialDialogVM))]
public partial class SetMaterialWindow
{
    const string blockName = "SetMaterialWindow";
    public SetMaterialWindow() : base(blockName)
    {
        InitializeComponent();
    }
}
