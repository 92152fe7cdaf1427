/*
 * Property grid block that can be closed and dragged but not pinned; SetDataContext assigns the
 * data context on the application dispatcher and blocks until it is applied on the UI thread.
 */
using AlbeDor.ViewModel.Base;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// PropertyGridView.xaml 的交互逻辑
    /// </summary>
    public partial class PropertyGridView : UserControl, IBlock
    {
        public PropertyGridView()
        {
            InitializeComponent();
        }

        public BlocksEnum BlockName => BlocksEnum.PropertyGridView;
        public bool ShowCloseButton => true;
        public bool ShowPinButton => false;

        public bool AllowDrag => true;

        public void SetDataContext(object dataContext, IBlock owner = null)
        {
            Application.Current.Dispatcher.Invoke(() => { 
                this.DataContext = dataContext; 
            });
        }
    }
}
