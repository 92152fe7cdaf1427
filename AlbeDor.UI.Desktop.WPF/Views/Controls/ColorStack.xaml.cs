/*
 * Lets the user reorder the colors in a stack by dragging one item onto another. Pressing the left
 * button on an item records where the press happened. Once the mouse has moved at least 5 units
 * from that point with the button still down, a drag starts that carries the item's data context
 * under the "Source" key. Dropping it on another item asks the ColorStackViewModel to put that
 * color at the target item's index.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public partial class ColorStack
{
    public static readonly DependencyProperty OrderChangedCommandProperty = DependencyProperty.Register(
        nameof(OrderChangedCommand), typeof(ICommand), typeof(ColorStack));
    public ICommand OrderChangedCommand
    {
        get => GetValue(OrderChangedCommandProperty) as ICommand;
        set => SetValue(OrderChangedCommandProperty,value);
    }
    
    public ColorStack()
    {
        InitializeComponent();
    }

    private void ItemDrop(object sender, DragEventArgs e)
    {
        var vm = e.Data.GetData("Source") as ViewModel.Base.CompositeColorVM;
        if (vm == null) return;
        var view = sender as CompositeColorView;
        if (view == null) return;
        // IndexOf returns -1 when the target's data context is not in the list, and that -1 is
        // passed on unchanged.
        var colorIndex = Items.Items.IndexOf(view.DataContext);
        (DataContext as ViewModel.Controls.ColorStackViewModel)?.ReplaceColor(vm,colorIndex);
    }
    
    private Point _lastPoint;
    
    
    private void PreviewItemMouseMove(object sender, MouseEventArgs e)
    {
         if (e.LeftButton != MouseButtonState.Pressed) return;
         // The distance is measured from the last press. After a release, _lastPoint is reset to
         // (0,0), so a drag with no new press is measured from the control's origin.
         if ((_lastPoint - e.GetPosition(this)).Length < 5) return;
        var colorView = sender as CompositeColorView;
        if (colorView != null)
        {
            // DoDragDrop is queued on the dispatcher rather than called inside the move handler,
            // so the button state is checked again when the queued call runs.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var data = new DataObject();
                    data.SetData("Source", colorView.DataContext);
                    DragDrop.DoDragDrop(colorView, data, DragDropEffects.Move);                  
                }
            });
            e.Handled = true;
        }
    }

    private void ItemOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        _lastPoint = new Point();
        // Handled stays false so the press and release keep routing to the item's other handlers.
        e.Handled = false;
    }

    public void ItemOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        _lastPoint = e.GetPosition(this);
        e.Handled = false;
    }
}
