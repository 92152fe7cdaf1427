/*
 * Wraps one light settings model for a list entry and exposes its name read-only; Model must be
 * set before Name is read, and RaiseUpdateName refreshes bindings after the model's name changes.
 */
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class EnvironmentLightSettingsItemVM: Notifier
    {
        BaseLightSettings _model;
        public BaseLightSettings Model
        {
            get => _model;
            set
            {
                _model = value;
                NotifyPropertyChanged();
            }
        }
        public string Name
        {
            get => _model.Name.Value;
        }

        public void RaiseUpdateName()
        {
            NotifyPropertyChanged(nameof(Name));
        }
    }
}
