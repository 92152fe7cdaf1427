/*
 * Shows the rotation and translation step settings as float parameter rows. Activate rebuilds the
 * row collection from the application settings each time it is called and then notifies the view
 * that the collection was replaced.
 */
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.ParamVM;

namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class TransformationSettingsVM : BaseSettingsVM
    {
        private readonly ApplicationSettings _applicationSettings;

        public TransformationSettingsVM(SettingsType type, ISettingsService settingsService)
            : base(type, settingsService)
        {
            // The cast yields null when the base settings are not ApplicationSettings, and
            // Activate then does nothing.
            _applicationSettings = _settings as ApplicationSettings;
        }

        public void Activate()
        {
            if (_applicationSettings is null) 
                return;
            
            Collection = new ObservableCollection<UniParamVM>();

            // The row's display name is taken from the setting's own Name.
            var rotation = CreateParamViewModel(_applicationSettings.RotateStep) as FloatParamVM;
            rotation.DisplayName = _applicationSettings.RotateStep.Name;
            Collection.Add(rotation);

            var move = CreateParamViewModel(_applicationSettings.TranslateStep) as FloatParamVM;
            move.DisplayName = _applicationSettings.TranslateStep.Name;
            Collection.Add(move);

            // Notified explicitly because Collection was replaced with a new instance, not
            // modified in place.
            NotifyPropertyChanged(nameof(Collection));
        }
    }
}
