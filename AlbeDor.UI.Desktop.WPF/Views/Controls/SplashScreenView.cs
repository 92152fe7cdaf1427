/*
 * A bare UserControl with an empty constructor and no members of its own.
 */
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public class SplashScreenView : UserControl
    {
        public SplashScreenView()
        {
        }
    }
}
