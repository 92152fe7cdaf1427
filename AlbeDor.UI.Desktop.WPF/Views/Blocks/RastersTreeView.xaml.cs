/*
 * Code-behind for the raster tree block. It declares itself a closable, draggable, unpinnable
 * block of kind RasterTree and assigns its data context through the application dispatcher, so a
 * caller on another thread can hand it a view model.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeDor.Global.Enums;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// RastersTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class RastersTreeView : UserControl, IBlock
    {
        public RastersTreeView()
        {
            this.InitializeComponent();
        }
        public BlocksEnum BlockName => BlocksEnum.RasterTree;

        public bool ShowCloseButton => true;

        public bool ShowPinButton => false;

        public bool AllowDrag => true;

        public void SetDataContext(object dataContext, IBlock owner = null)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                this.DataContext = dataContext;
            });
        }
    }
}
