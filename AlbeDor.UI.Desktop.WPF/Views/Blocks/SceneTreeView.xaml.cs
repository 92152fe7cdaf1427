/*
 * Code-behind for the scene tree block. It reports kind SceneTree, can be closed and dragged but
 * not pinned, and assigns its data context through the application dispatcher, which lets callers
 * on worker threads supply it.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeDor.Global.Enums;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// SceneTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class SceneTreeView : UserControl, IBlock
    {
        public SceneTreeView()
        {
            this.InitializeComponent();
        }
        public BlocksEnum BlockName => BlocksEnum.SceneTree;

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
