/*
 * Exposes an EffectTypeVM through the EditValue dependency property so the XAML can bind to it.
 * The constructor only loads the layout.
 */
using AlbeDor.ViewModel.PropertyGridItems.Base;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
  /// <summary>
  /// EffectType.xaml 的交互逻辑
  /// </summary>
  public partial class EffectType : UserControl
  {
    public EffectTypeVM EditValue
    {
      get => (EffectTypeVM)GetValue(EditValueProperty);
      set => SetValue(EditValueProperty, value);
    }
    /// <summary>
    /// EditValue starts as null until a caller or binding supplies a view model.
    /// </summary>
    public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register(nameof(EditValue),
                typeof(EffectTypeVM),
                typeof(EffectType),
                new FrameworkPropertyMetadata(null));
    public EffectType()
    {
      InitializeComponent();
    }
  }
}
