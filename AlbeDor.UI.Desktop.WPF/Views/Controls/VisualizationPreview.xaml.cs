/*
 * A view with a single VisualizationPreviewViewModel dependency property.
 */
using AlbeDor.ViewModel.Controls;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// VisualizationPreview.xaml 的交互逻辑
    /// </summary>
    public partial class VisualizationPreview : UserControl
    {
        public VisualizationPreview()
        {
            InitializeComponent();
        }

        public VisualizationPreviewViewModel ViewModel
        {
            get => (VisualizationPreviewViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
        /// <summary>
        /// Has a null default and no change callback. Any reaction to a new view model has to come
        /// from bindings.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(VisualizationPreviewViewModel), 
                typeof(VisualizationPreview), new FrameworkPropertyMetadata(null));
    }
}
