/*
 * Hosts the address map as a dockable block that reports its fixed identity, allows closing,
 * pinning and dragging, and sets its data context through the UI dispatcher.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks;

/// <summary>
/// AddressMapView.xaml 的交互逻辑
/// </summary>
public partial class AddressMapView : UserControl, IBlock
{
    public AddressMapView()
    {
        InitializeComponent();
    }

    #region IBlock
    public BlocksEnum BlockName => BlocksEnum.AddressMapView;

    public bool ShowCloseButton => true;
    public bool ShowPinButton => true;

    public bool AllowDrag => true;


    public void SetDataContext(object dataContext, IBlock owner = null)
    {
        // Marshals the assignment so that callers on any thread can switch the view model.
        Application.Current.Dispatcher.Invoke(() =>
        {
            DataContext = dataContext;
        });
    }
    #endregion
}
