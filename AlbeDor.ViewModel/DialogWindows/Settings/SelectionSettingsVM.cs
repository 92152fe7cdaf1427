/*
 * Builds the list of editable selection options from the application settings. Activate replaces
 * Collection with new parameter view models for selection outlining and the selection bounding
 * box, each labelled with its setting's own name, and then raises a change notification for
 * Collection.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.ParamVM;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class SelectionSettingsVM : BaseSettingsVM
    {
        private readonly ApplicationSettings _applicationSettings;

        public SelectionSettingsVM(SettingsType type, ISettingsService settingsService)
            : base(type, settingsService)
        {
            _applicationSettings = _settings as ApplicationSettings;
        }

        /// <summary>
        /// Every call creates new view models, so any handlers attached to the previous items must
        /// be attached again by the caller. Without ApplicationSettings the existing Collection is
        /// kept.
        /// </summary>
        public void Activate()
        {
            if (_applicationSettings == null)
            {
                return;
            }

            Collection = new ObservableCollection<UniParamVM>();
            UniParamVM paramViewModel;

            paramViewModel = CreateParamViewModel(_applicationSettings.SelectionOutliningEnabled);
            paramViewModel.DisplayName = _applicationSettings.SelectionOutliningEnabled.Name;
            Collection.Add(paramViewModel);


            paramViewModel = CreateParamViewModel(_applicationSettings.SelectionBoundingBoxEnabled);
            paramViewModel.DisplayName = _applicationSettings.SelectionBoundingBoxEnabled.Name;
            Collection.Add(paramViewModel);


            NotifyPropertyChanged(nameof(Collection));

        }
    }
}
