/*
 * Lamps tree block that can be closed and dragged but not pinned; SetDataContext assigns the data
 * context through the application dispatcher, blocking until it is set on the UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// LampsTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class LampsTreeView : UserControl,IBlock
    {
        public LampsTreeView()
        {
            InitializeComponent();
        }

        public BlocksEnum BlockName => BlocksEnum.LampsTreeView;
        public bool ShowCloseButton => true;
        public bool ShowPinButton => false;
        public bool AllowDrag => true;

        public void SetDataContext(object dataContext, IBlock owner=null)
        {
            Application.Current.Dispatcher.Invoke(() => { this.DataContext = dataContext; });
        }
    }
}
