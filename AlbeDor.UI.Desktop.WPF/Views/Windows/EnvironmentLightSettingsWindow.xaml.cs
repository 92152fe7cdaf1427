/*
 * Code-behind for the modal environment light settings window tied to
 * EnvironmentLightSettingsDialogVM; it can take its data context as a constructor argument and
 * closes on a button click.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows.Settings;
using System.Windows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(EnvironmentLightSettingsDialogVM))]
    public partial class EnvironmentLightSettingsWindow : ModalWindow {
        private const string blockName = "EnvironmentLightSettingsWindow";

        public EnvironmentLightSettingsWindow() : base("EnvironmentLightSettingsWindow") {
            InitializeComponent();
        }

        public EnvironmentLightSettingsWindow(object dataContext) : base("EnvironmentLightSettingsWindow") {
            // Assigning DataContext before InitializeComponent means bindings created while
            // loading the XAML resolve against this object from the start.
            DataContext = dataContext;
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
