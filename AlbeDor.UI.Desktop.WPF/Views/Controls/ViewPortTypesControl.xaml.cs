/*
 * Shows a set of radio buttons in MainGrid, one per viewport type, and mirrors the icon of the
 * selected button onto a separate button. SelectedIndex picks a radio button by matching its Tag
 * text. Checking a radio button runs Command with that Tag. UpdateMainContent copies the chosen
 * button's Path shapes into a new Grid that becomes the button's content.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// ViewPortTypesControl.xaml 的交互逻辑
    /// </summary>
    public partial class ViewPortTypesControl : UserControl
    {
        #region 依赖属性
        /// <summary>
        /// Starts at 0, so the constructor's Update checks the radio button tagged "0".
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty
            = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(ViewPortTypesControl), new FrameworkPropertyMetadata(0, OnSelectedIndexChanged));
        public static readonly DependencyProperty CommandProperty
            = DependencyProperty.Register("Command", typeof(ICommand), typeof(ViewPortTypesControl), new FrameworkPropertyMetadata(null));
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ViewPortTypesControl control)
            {
                control.Update();
            }
        }
        #endregion
        public ViewPortTypesControl()
        {
            InitializeComponent();
            // Command is still null here, so checking the first radio button does not execute
            // anything.
            Update();
        }
        private void Update()
        {
            button.IsChecked = false;
            var cs = MainGrid.Children;
            var str = SelectedIndex.ToString();

            // Buttons are matched by the string form of their Tag. For example, SelectedIndex 2
            // checks the button tagged "2". Checking it raises RadioButton_Checked if it was not
            // already checked.
            RadioButton rb = cs.OfType<RadioButton>().FirstOrDefault(r => r.Tag.ToString() == str);
            rb.IsChecked = true;
            // Tag objects are compared by reference. After button.Tag is set to rb.Tag, choosing
            // the same radio button again skips rebuilding the content.
            if (rb.Tag != button.Tag)
            {
                UpdateMainContent(rb);
            }
        }
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton rb)
            {
                // Runs the command with the radio button's Tag whenever a button is checked,
                // including when Update checks one after a SelectedIndex change.
                Command?.Execute(rb.Tag);
            }
        }

        private void UpdateMainContent(RadioButton rb)
        {
            if (rb.Content is Grid grid)
            {
                // FindResource throws if the GridStyle key cannot be found in the resource lookup.
                var g = new Grid()
                {
                    Style = FindResource("GridStyle") as Style,
                    Margin = new Thickness(2)
                };

                Path path = null;
                foreach (var child in grid.Children)
                {
                    if (child is Path p)
                    {
                        // A new Path with cloned geometry is built, because an element can have
                        // only one visual parent and the originals stay inside the radio button.
                        var np = new Path() { Data = p.Data.Clone() };
                        np.Fill = p.Fill;
                        np.Stretch = Stretch.Uniform;
                        path = np;
                        g.Children.Add(np);
                    }
                }

                if (path != null)
                {
                    // Only the last Path copied takes the button's Foreground color. Earlier paths
                    // keep their original Fill.
                    path.Fill = button.Foreground;
                }

                button.Tag = rb.Tag;
                button.Content = g;
            }
        }
    }
}
