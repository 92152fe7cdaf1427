/*
 * Code-behind for the report structure block. It reports kind ReportStructure, allows closing and
 * dragging but not pinning, and sets its data context through the application dispatcher so that
 * callers on any thread can supply it.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// ReportStructureView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportStructureView : UserControl, IBlock
    {
        public ReportStructureView()
        {
            InitializeComponent();
        }

        public BlocksEnum BlockName => BlocksEnum.ReportStructure;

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
