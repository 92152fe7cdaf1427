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
        private readonly ApplicationSettings _sett;

        public TransformationSettingsVM(SettingsType type, ISettingsService settingsService)
            : base(type, settingsService)
        {
            _sett = _settings as ApplicationSettings;
        }

        /// <summary>
        /// Rebuilds the collection on each call; does nothing if the settings are not
        /// ApplicationSettings.
        /// </summary>
        public void Activate()
        {
            if (_sett is null) 
                return;
            
            Collection = new ObservableCollection<UniParamVM>();

            // The cast assumes both steps produce FloatParamVM; any other type gives null and the
            // next line throws.
            var rotation = CreateParamViewModel(_sett.RotateStep) as FloatParamVM;
            rotation.DisplayName = _sett.RotateStep.Name;
            Collection.Add(rotation);

            var move = CreateParamViewModel(_sett.TranslateStep) as FloatParamVM;
            move.DisplayName = _sett.TranslateStep.Name;
            Collection.Add(move);

            // The collection is replaced rather than cleared, so the view must be told to rebind.
            NotifyPropertyChanged(nameof(Collection));
        }
    }
}
