/*
 * Start page block that stays in place with no close, pin or drag option. It sets its data context
 * directly without the dispatcher, so SetDataContext must be called on the UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// StartPageView.xaml 的交互逻辑
    /// </summary>
    public partial class StartPageView : UserControl,IBlock
    {
        public StartPageView()
        {
            this.InitializeComponent();
        }

        public BlocksEnum BlockName => BlocksEnum.StartPage;

        public bool ShowCloseButton => false;

        public bool ShowPinButton => false;

        public bool AllowDrag => false;

        public  void SetDataContext(object dataContext, IBlock owner = null)
        {
            this.DataContext = dataContext;
        }
    }
}
