/*
 * Code-behind for a date selector that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
  /// <summary>
  /// 日期选择器
  /// </summary>
  public partial class DateSelector : UserControl
  {
    public DateSelector()
    {
      InitializeComponent();
    }
  }
}
