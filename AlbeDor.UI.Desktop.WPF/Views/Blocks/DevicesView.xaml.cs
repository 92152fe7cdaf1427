/*
 * Hosts the devices block and sets its data context on the UI thread. When the context is a
 * DevicesViewModel, the tree and the property grid each get their own sub-view-model.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks;

/// <summary>
/// DevicesView.xaml 的交互逻辑
/// </summary>
public partial class DevicesView : UserControl, IBlock
{
    public DevicesView()
    {
        InitializeComponent();
    }

    #region IBlock
    public BlocksEnum BlockName => BlocksEnum.DevicesView;

    public bool ShowCloseButton => true;
    public bool ShowPinButton => false;

    public bool AllowDrag => true;

    public void SetDataContext(object dataContext, IBlock owner = null)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            DataContext = dataContext;

            // Setting the children's contexts explicitly stops them from inheriting the whole view
            // model. For any other object, they keep whatever context was set on them earlier.
            if (dataContext is DevicesViewModel vm)
            {
                DeviceTreeView.DataContext = vm.DevicesTreeViewModel;
                PropertyGridView.DataContext = vm.PropertyGridViewModel;
            }
        });
    }
    #endregion
}
