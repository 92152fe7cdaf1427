/*
 * Code-behind for the scenario tree block. It reports kind ScenarioTree, can be closed and dragged
 * but not pinned, and assigns its data context through the application dispatcher so that callers
 * need not be on the UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeDor.Global.Enums;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// ScenarioTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class ScenarioTreeView : UserControl, IBlock
    {
        public ScenarioTreeView()
        {
            this.InitializeComponent();
        }
        public BlocksEnum BlockName => BlocksEnum.ScenarioTree;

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
