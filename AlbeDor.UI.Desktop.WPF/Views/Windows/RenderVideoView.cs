/*
 * Code-behind marked with DialogOf for RenderVideoDialogVM, giving blockName to the base window.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.Render;
namespace AlbeDor.UI.Desktop.WPF.Views.Windows;

[DialogOf(typeof(RenderVideoDialogVM))]
public partial class RenderVideoView 
{
    const string blockName = "RenderVideoDialogVM";
    public RenderVideoView():base(blockName){
        InitializeComponent();
    }
}
