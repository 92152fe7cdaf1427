/*
 * Modal dialog view whose DialogOf attribute names UpdatingDialogViewModel as its view model type.
 * The constructor passes the class name to the ModalWindow base and then loads the markup.
 */
using System.CodeDom.Compiler;
using System.Net.Http;
using Newtonsoft.Json;
using System.Windows;
using System.IO.Compression;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows.Updating;
using AlbeDor.UI.Desktop.WPF.Views.Windows;
using System.Windows.Markup;

namespace AlbeDor.UI.Desktop.WPF.Views.Updating
{
    /// <summary>
    /// UpdatingWindow.xaml 的交互逻辑
    /// </summary>
    [DialogOf( ViewModelType = typeof( UpdatingDialogViewModel ) )]
    public partial class UpdatingDialog : ModalWindow
    {
        public UpdatingDialog() : base( nameof( UpdatingDialog ) )
        {
            InitializeComponent();
        }
    }
}
