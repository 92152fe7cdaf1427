/*
 * Code-behind for the universe tree block. It reports kind UniverseTree, can be closed, pinned and
 * dragged, and assigns its data context through the application dispatcher so that callers on any
 * thread can supply it.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// UniversesTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class UniversesTreeView : UserControl, IBlock
    {
        public UniversesTreeView()
        {
            this.InitializeComponent();
        }
        public BlocksEnum BlockName => BlocksEnum.UniverseTree;

        public bool ShowCloseButton => true;

        public bool ShowPinButton => true;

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
