/*
 * Code-behind that only loads the report window's markup.
 */
using AlbeDor.ViewModel.Controls;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows;

public partial class ReportWindow
{
    public ReportWindow()
    {
        InitializeComponent();
    }
}
