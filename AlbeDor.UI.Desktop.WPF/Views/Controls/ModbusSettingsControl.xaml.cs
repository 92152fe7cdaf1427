/*
 * Code-behind for a settings user control. The constructor only loads the XAML content, and the
 * class declares no properties, events or handlers.
 */
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// ModbusSettingsControl.xaml 的交互逻辑
    /// </summary>
    public partial class ModbusSettingsControl : UserControl
    {
        public ModbusSettingsControl()
        {
            InitializeComponent();
        }
    }

}
