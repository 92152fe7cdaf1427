/*
 * Modal dialog whose DialogOf attribute names AddEntityDialogVMNew as its view model type.
 * Whenever its visibility changes, it limits its own size to 80 percent of the bounds of the
 * screen showing the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.UI.Desktop.WPF.Views.Windows;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows.AddEntityWindow;

[DialogOf(ViewModelType = typeof(AddEntityDialogVMNew))]
/// <summary>
/// AddBlockEntityWindow.xaml 的交互逻辑
/// </summary>
public partial class AddEntityDialogNew : ModalWindow
{
    private const string blockName = nameof( AddEntityDialogNew );
    public AddEntityDialogNew() : base( blockName )
    {
        InitializeComponent();
    }

    //处理窗口无边框的时候，窗口高度不能超过工作区的高度；
    private void AddEntityDialog_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var screen = Main.Extensions.CurrentScreen( System.Windows.Application.Current.MainWindow );
        // For example, on a screen 1080 pixels tall the height is capped at 864. A smaller window
        // keeps its size, because Math.Min never enlarges it.
        this.Height = Math.Min( Height, screen.Bounds.Height * 0.8 );
        this.Width = Math.Min( Width, screen.Bounds.Width * 0.8 );
    }
}
