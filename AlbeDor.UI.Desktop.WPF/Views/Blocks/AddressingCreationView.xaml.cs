/*
 * Hosts the addressing-creation canvas as a closable, draggable block without a pin button, and
 * forwards its raw mouse input to that canvas. The constructor subscribes the move, left-button
 * down/up and wheel handlers once. Pointer events go through GetPosition to get an
 * offset-corrected point, while wheel events pass a notch count.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks;

/// <summary>
/// AddressingCreationView.xaml 的交互逻辑
/// </summary>
public partial class AddressingCreationView : UserControl, IBlock
{
    public AddressingCreationView()
    {
        InitializeComponent();

        CnvsRaster.MouseMove += CnvsRaster_MouseMove;
        CnvsRaster.MouseLeftButtonDown += CnvsRaster_MouseLeftButtonDown;
        CnvsRaster.MouseLeftButtonUp += CnvsRaster_MouseLeftButtonUp;
        CnvsRaster.MouseWheel += CnvsRaster_MouseWheel;
    }
    #region IBlock
    public BlocksEnum BlockName => BlocksEnum.AddressingCreationView;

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

    private void CnvsRaster_MouseMove(object sender, MouseEventArgs e)
    {
        var pos = GetPosition(e);
        CnvsRaster.MyMouseMove(pos);
    }

    private void CnvsRaster_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var pos = GetPosition(e);
        CnvsRaster.MyMouseDown(pos);
    }
    private void CnvsRaster_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var pos = GetPosition(e);
        CnvsRaster.MyMouseUp(pos);
    }
    private void CnvsRaster_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        // A standard wheel notch is 120 units, so integer division gives whole notches: 240
        // becomes 2, -120 becomes -1, and smaller high-resolution deltas become 0.
        CnvsRaster.MyMouseWheel(e.Delta/120);
    }

    private Point GetPosition(MouseEventArgs e)
    {
        var p = e.GetPosition(this);
        // Subtracts this control's visual offset from the pointer position measured against
        // itself, so a point (150, 80) with an offset of (10, 20) becomes (140, 60).
        return new Point(p.X - VisualOffset.X, p.Y - VisualOffset.Y);
    }
}
