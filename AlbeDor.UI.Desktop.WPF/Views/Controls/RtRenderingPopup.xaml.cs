/*
 * Code-behind for the rendering popup control; its constructor only loads the layout defined in
 * XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// RtRenderingPopup.xaml 的交互逻辑
    /// </summary>
    public partial class RtRenderingPopup : UserControl
    {
        public RtRenderingPopup()
        {
            InitializeComponent();
        }

    }
}
