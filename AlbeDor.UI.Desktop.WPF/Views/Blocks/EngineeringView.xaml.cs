/*
 * Hosts the engineering view as a dockable block that reports its fixed identity, permits closing
 * and dragging but not pinning, and sets its data context synchronously through the application
 * dispatcher.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks;

/// <summary>
/// EngineeringView.xaml 的交互逻辑
/// </summary>
public partial class EngineeringView : UserControl, IBlock
{
    public EngineeringView()
    {
        InitializeComponent();
    }

    #region IBlock
    public BlocksEnum BlockName => BlocksEnum.EngineeringView;

    public bool ShowCloseButton => true;
    public bool ShowPinButton => false;

    public bool AllowDrag => true;

    public void SetDataContext(object dataContext, IBlock owner = null)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            DataContext = dataContext;
        });
    }
    #endregion
}
