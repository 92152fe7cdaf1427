/*
 * Raster editor block. Through IBlock it reports its block kind and that it can be closed and
 * dragged but not pinned. It takes its data context from the caller and assigns it on the
 * application's UI thread. The canvas mouse handlers take no action, and GetPosition turns a
 * pointer event into a point relative to the control, corrected by its visual offset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlbeDor.ViewModel.Base;
namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// RasterEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class RasterEditorView : UserControl, IBlock
    {
        public RasterEditorView()
        {
            InitializeComponent();
        }

        public BlocksEnum BlockName => BlocksEnum.RasterEditor;

        public bool ShowCloseButton => true;

        public bool ShowPinButton => false;

        public bool AllowDrag => true;

        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the assignment has run on the UI thread, so
        /// worker threads can call this; the owner argument is not used.
        /// </summary>
        public void SetDataContext(object dataContext, IBlock owner = null)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                this.DataContext = dataContext;
            });
        }

        private void CnvsRaster_MouseMove(object sender, MouseEventArgs e)
        {

        }

        private void CnvsRaster_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void CnvsRaster_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
          
        }


        private void CnvsRaster_MouseWheel(object sender, MouseWheelEventArgs e)
        {
         
        }

        /// <summary>
        /// Example: a pointer at (100, 50) relative to this control with a VisualOffset of (10, 5)
        /// gives (90, 45).
        /// </summary>
        private Point GetPosition(MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            return new Point(p.X - VisualOffset.X, p.Y - VisualOffset.Y);
        }
    }
}
