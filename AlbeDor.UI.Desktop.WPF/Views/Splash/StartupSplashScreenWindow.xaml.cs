/*
 * Startup splash screen window built on the DevExpress splash window type; its constructor only
 * loads the markup.
 */
using System.CodeDom.Compiler;
using System.Windows.Markup;
using DevExpress.Xpf.Core;

namespace AlbeDor.UI.Desktop.WPF.Views.Splash;
/// <summary>
/// StartupSplashScreenWindow.xaml 的交互逻辑
/// </summary>
public partial class StartupSplashScreenWindow : SplashScreenWindow
{
    public StartupSplashScreenWindow()
    {
        InitializeComponent();
    }
}
