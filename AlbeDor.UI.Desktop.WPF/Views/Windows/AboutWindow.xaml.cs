/*
 * The About dialog, tied to AboutWindowViewModel through DialogOf, passes "AboutWindow" to the
 * ModalWindow base and adds no behaviour of its own.
 */
using System;


using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    /// <summary>
    /// Логика взаимодействия для AboutWindow.xaml
    /// </summary>
    [DialogOf(ViewModelType = typeof(AboutWindowViewModel))]
    public partial class AboutWindow : ModalWindow
    {

        public AboutWindow() : base("AboutWindow")
        {
            InitializeComponent();
        }

        private void ModalWindow_Deactivated(object sender, System.EventArgs e)
        {
        }
    }
}
