/*
 * Exposes the controls guide's show-at-startup choice as a bindable bool that reads and writes
 * straight through to the settings object passed in.
 */
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.DialogWindows {
    public class ControlsGuideWindowViewModel : BaseDialogViewModel {
        private readonly ApplicationSettings _applicationSettings;

        public ControlsGuideWindowViewModel(ApplicationSettings applicationSettings) {
            _applicationSettings = applicationSettings;
        }

        public bool ShowAtStartup {
            get => _applicationSettings.ShowControlsGuideAtStartup;
            set {
                // Stores the value in the settings entry, then raises the change so bound views
                // read the getter again.
                _applicationSettings.ShowControlsGuideAtStartup.Value = value;
                NotifyPropertyChanged(nameof(ShowAtStartup));
            }
        }
    }
}
