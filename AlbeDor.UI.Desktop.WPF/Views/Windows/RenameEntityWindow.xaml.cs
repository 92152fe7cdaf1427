/*
 * Code-behind of the rename dialog marked with DialogOf for RenameDialogVM; the constructor passes
 * blockName to the base window.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf(typeof(RenameDialogVM))]
    public partial class RenameEntityWindow
    {
        const string blockName = "RenameEntityWindow";
        public RenameEntityWindow():base(blockName)
        {
            InitializeComponent();
        }
    }
}
