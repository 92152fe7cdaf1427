using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Base;
using System.Windows;
using System.Windows.Controls;
using AlbeDor.UI.Desktop.WPF.Views.Windows;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// ProjectReportView.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectReportView : UserControl, IBlock
    {
        private readonly ReportWindow _window;
        public ProjectReportView()
        {
            InitializeComponent();
            // The window is created and closed at once; only its Content and PreviewControl are
            // reused, placed inside this block's Reportpanel.
            _window = new ReportWindow();
            _window.Close();
        }

        public BlocksEnum BlockName => BlocksEnum.ProjectReport;
        public bool ShowCloseButton => true;
        public bool ShowPinButton => false;

        public bool AllowDrag => true;

        public void SetDataContext(object dataContext, IBlock owner = null)
        {
            // Data contexts other than ProjectReportViewModel are ignored; a matching one becomes
            // the window's DataContext, the window content is moved into Reportpanel, and the view
            // model receives the window's PreviewControl.
            Application.Current.Dispatcher.Invoke(() => {
                if (dataContext is ProjectReportViewModel vm)
                {
                    _window.DataContext = vm;
                    Reportpanel.Content = _window.Content;
                    vm.PreviewControl = _window.PreviewControl;
                }
            });
        }
        
    }
}
