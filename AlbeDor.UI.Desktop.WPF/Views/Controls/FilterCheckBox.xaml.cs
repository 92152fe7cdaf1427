/*
 * A check-box-style menu entry that exposes Icon, IsCheck and Text as dependency properties for
 * its XAML to bind. The toolbar creates it for check items in drop-down menus. It sets Text and
 * Icon from the view model and binds IsCheck two-way to the view model's IsChecked.
 */
using AlbeDor.ViewModel.Enums;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// FilterCheckBox.xaml 的交互逻辑
    /// </summary>
    public partial class FilterCheckBox : UserControl
    {
        public ToolbarIcons Icon { get { return (ToolbarIcons)GetValue(IconProperty); } set => SetValue(IconProperty, value); }

        /// <summary>
        /// Icon defaults to ToolbarIcons.None when no glyph is given.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(
                nameof(Icon),
                typeof(ToolbarIcons),
                typeof(FilterCheckBox),
                new FrameworkPropertyMetadata(ToolbarIcons.None));


        public bool IsCheck { get { return (bool)GetValue(IsCheckProperty); } set => SetValue(IsCheckProperty, value); }

        /// <summary>
        /// IsCheck starts false. Because the toolbar binds it two-way, changes made inside this
        /// control flow back to the view model.
        /// </summary>
        public static readonly DependencyProperty IsCheckProperty =
            DependencyProperty.Register(
                nameof(IsCheck),
                typeof(bool),
                typeof(FilterCheckBox),
                new FrameworkPropertyMetadata(false));


        public string Text { get { return (string)GetValue(TextProperty); } set => SetValue(TextProperty, value); }

        /// <summary>
        /// Text has a non-empty default, so an entry whose caption is never set still holds that
        /// string rather than null.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                nameof(Text),
                typeof(string),
                typeof(FilterCheckBox),
                new FrameworkPropertyMetadata("111"));


        public FilterCheckBox() => InitializeComponent();
    }
}
