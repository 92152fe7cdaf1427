/*
 * Pivot point editor block that can be closed and dragged but not pinned; SetDataContext sets the
 * data context through the application dispatcher, waiting until the UI thread has applied it.
 */
using AlbeDor.ViewModel.Base;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// PivotPointEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class PivotPointsEditorView : UserControl, IBlock
    {
        public PivotPointsEditorView()
        {
            InitializeComponent();
        }

        public BlocksEnum BlockName => BlocksEnum.PivotPointsEditorView;
        public bool ShowCloseButton => true;
        public bool ShowPinButton => false;

        public bool AllowDrag => true;

        public void SetDataContext(object dataContext, IBlock owner = null)
        {
            Application.Current.Dispatcher.Invoke(() => { this.DataContext = dataContext; });
        }
    }
}
