/*
 * Code-behind for a user control whose two mouse handlers open the popup on mouse-enter and close
 * it on mouse-leave. The popup therefore stays open only while the pointer is over the element
 * that raises these events.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using AlbeDor.ViewModel.BackgroundTasks;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public partial class BackgroundTaskListControl : UserControl
{
    public BackgroundTaskListControl()
    {
        InitializeComponent();
    }
    private void ProgressBarMouseEnter( object sender, MouseEventArgs e )
    {
        popup.IsOpen = true;
    }
    private void ProgressBarMouseLeave( object sender, MouseEventArgs e )
    {
        popup.IsOpen = false;
    }
}
