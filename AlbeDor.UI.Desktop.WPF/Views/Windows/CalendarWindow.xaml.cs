/*
 * Code-behind for the modal calendar dialog that DialogOf links to CalendarWindowVM; besides
 * loading its XAML, it drops mouse capture whenever the calendar's selection changes.
 */
using System.Windows;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(CalendarWindowVM))]
    public partial class CalendarWindow : ModalWindow {
        public CalendarWindow() : base("CalendarWindow") {
            InitializeComponent();
        }

        private void Calendar_OnSelectedDatesChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // Releasing capture lets the next click elsewhere in the window reach its target
            // instead of the element that held capture.
            System.Windows.Input.Mouse.Capture(null);
        }
    }
}
