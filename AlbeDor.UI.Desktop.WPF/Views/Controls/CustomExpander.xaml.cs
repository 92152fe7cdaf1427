/*
 * Code-behind for an expander user control that only loads its markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// CustomExpander.xaml 的交互逻辑
    /// </summary>
    public partial class CustomExpander : UserControl
    {
        public CustomExpander()
        {
            InitializeComponent();
        }
    }
}
