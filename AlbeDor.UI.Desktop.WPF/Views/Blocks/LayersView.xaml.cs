/*
 * Layers block that can be closed and dragged but not pinned, with its data context set through
 * the application dispatcher. A left press on an element starts a Link drag that carries that
 * element's DataContext, and the tree reports Link as the effect for drags entering it.
 */
using AlbeDor.ViewModel.Base;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// LayersView.xaml 的交互逻辑
    /// </summary>
    public partial class LayersView : UserControl, IBlock
    {
        public LayersView()
        {
            InitializeComponent();
        }

        public BlocksEnum BlockName => BlocksEnum.LayersView;
        public bool ShowCloseButton => true;
        public bool ShowPinButton => false;

        public bool AllowDrag => true;

        public void SetDataContext(object dataContext, IBlock owner = null)
        {
            Application.Current.Dispatcher.Invoke(() => { this.DataContext = dataContext; });
        }

        private void tvLayers_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Link;
        }

        private void OnObjectMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only sources that are FrameworkElements start a drag; the data moved is the
            // element's DataContext, not the element.
            if (e.Source is FrameworkElement draggedObject)
            {
                FrameworkElement dragSource = sender as FrameworkElement;
                DragDrop.DoDragDrop(dragSource, draggedObject.DataContext, DragDropEffects.Link);
            }
        }
    }
}
