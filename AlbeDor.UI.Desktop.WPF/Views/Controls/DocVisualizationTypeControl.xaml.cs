/*
 * Code-behind that only loads the control's XAML layout. All its behavior lives in the markup.
 */
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
  /// <summary>
  /// DocVisualizationTypeControl.xaml 的交互逻辑
  /// </summary>
  public partial class DocVisualizationTypeControl : UserControl
  {
    public DocVisualizationTypeControl()
    {
      InitializeComponent();
    }
  }
}
