/*
 * Wraps a list of image items. The Images property feeds the list's ItemsSource through
 * OnListChanged, and picks made in the list are pushed into SelectedItem. The flow runs one way:
 * setting SelectedItem from outside has no callback and does not change the list's selection.
 */
using AlbeDor.ViewModel.Render;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// ImageListControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImageListControl : UserControl
    {
        public ImageListControl()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent because the list is created by that call.
            list.SelectionChanged += OnListSelectionChanged;
        }

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly added item is taken, and a pure deselection leaves SelectedItem
            // at its last value.
            if (e.AddedItems.Count > 0)
                SelectedItem = (ImageItemVM)e.AddedItems[0];
        }

        /// <summary>
        /// The metadata holds only a callback, so Images defaults to null and the list gets a
        /// source only once Images is assigned.
        /// </summary>
        public static readonly DependencyProperty ImagesProperty = DependencyProperty.Register(nameof(Images), typeof(ObservableCollection<ImageItemVM>), typeof(ImageListControl), new PropertyMetadata(OnListChanged));


        public ObservableCollection<ImageItemVM> Images { get => (ObservableCollection<ImageItemVM>)GetValue(ImagesProperty); set => SetValue(ImagesProperty, value); }



        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(ImageItemVM), typeof(ImageListControl));

        public ImageItemVM SelectedItem { get => (ImageItemVM)GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        private static void OnListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var imageListControl = (ImageListControl)d;
            // Reads Images back from the control rather than e.NewValue; at this point both hold
            // the same collection.
            imageListControl.list.ItemsSource = imageListControl.Images;
        }
    }
}
