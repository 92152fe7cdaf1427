/*
 * Code-behind for a user control that only loads its XAML content through InitializeComponent,
 * with no state or handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// LCObjectTreeWithToolbar.xaml 的交互逻辑
    /// </summary>
    public partial class LCObjectTreeWithToolbar : UserControl
    {
        public LCObjectTreeWithToolbar()
        {
            InitializeComponent();
        }
    }
}
