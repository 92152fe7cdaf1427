/*
 * Code-behind for a user control whose constructor only loads the content defined in its markup.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public partial class AboutControl : UserControl
{
    public AboutControl()
    {
        InitializeComponent();
    }
}
