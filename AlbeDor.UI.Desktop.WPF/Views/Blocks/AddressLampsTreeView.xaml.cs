/*
 * Hosts the address-lamps tree as a dockable block that reports a fixed block identity, allows
 * closing and dragging but not pinning, and sets its data context on the UI thread.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks;

/// <summary>
/// AddressLampsTreeView.xaml 的交互逻辑
/// </summary>
public partial class AddressLampsTreeView : UserControl, IBlock
{
    public AddressLampsTreeView()
    {
        InitializeComponent();
    }

    #region IBlock
    public BlocksEnum BlockName => BlocksEnum.AddressLampsTreeView;

    public bool ShowCloseButton => true;
    public bool ShowPinButton => false;

    public bool AllowDrag => true;

    public void SetDataContext(object dataContext, IBlock owner = null)
    {
        // Invoke makes the caller wait until the UI thread has assigned the context, so this can
        // be called from any thread.
        Application.Current.Dispatcher.Invoke(() =>
        {
            DataContext = dataContext;
        });
    }

    #endregion
}
