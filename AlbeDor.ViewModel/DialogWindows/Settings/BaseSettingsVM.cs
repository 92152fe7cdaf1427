/*
 * Base for settings view models: it fetches one settings object from the settings service by type
 * and wraps each of its parameters in a parameter view model for Collection. It saves or resets
 * that same object on request. Subclasses reach the loaded object through _settings and can
 * override saving and resetting.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.ParamVM;

namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class BaseSettingsVM : Notifier
    {
        protected readonly SettingsType _type;
        protected readonly ISettingsService sc;
        /// <summary>
        /// This is the settings object the service returns in the constructor, and later saves and
        /// resets act on it through the same type key.
        /// </summary>
        protected BaseSetting _settings;

        public ICommand DefaultSettingsCommand => new Command(LoadDefaultSettings);
        
        public ObservableCollection<UniParamVM> Collection { get; set; }

        public BaseSettingsVM(SettingsType type, ISettingsService settingsService)
        {
            sc = settingsService ?? throw new System.ArgumentNullException(nameof(settingsService));
            _type = type;

            _settings = sc.GetSettings(type);
            Collection = new ObservableCollection<UniParamVM>(GetVmOfParam(_settings));
        }

        public virtual void SaveSettings()
        {
            sc.Save(_type);
        }

        /// <summary>
        /// Resets the settings object in place, and Collection is not rebuilt here.
        /// </summary>
        protected virtual void LoadDefaultSettings()
        {
            _settings.ToDefault();
        }

        protected List<UniParamVM> GetVmOfParam(BaseSetting settings)
        {
            List<UniParamVM> paramVms = new List<UniParamVM>();
            // A null settings object yields an empty list and so an empty Collection.
            if (settings != null)
                foreach (UniParam param in settings.List)
                    paramVms.Add(CreateParamViewModel(param));
            return paramVms;
        }

        protected UniParamVM CreateParamViewModel(UniParam uniParam)
        {
            UniParamVM propertyCtrl;
            // Matching uses the exact runtime type, so a subclass of, say, IntParam falls through
            // to the plain UniParamVM.
            if (uniParam.GetType() == typeof(EnumParam))
                propertyCtrl = new EnumParamVM((EnumParam)uniParam);
            else if (uniParam.GetType() == typeof(ExpParam))
                propertyCtrl = new ExpParamVM((ExpParam)uniParam);
            else if (uniParam.GetType() == typeof(IntParam))
                propertyCtrl = new IntParamVM((IntParam)uniParam);
            else if (uniParam.GetType() == typeof(FloatParam))
                propertyCtrl = new FloatParamVM((FloatParam)uniParam);
            else if (uniParam.GetType() == typeof(Vector3Param))
                propertyCtrl = new Vector3ParamVM((Vector3Param)uniParam);
            else if (uniParam.GetType() == typeof(Vector2Param))
                propertyCtrl = new Vector2ParamVM((Vector2Param)uniParam);
            else
                propertyCtrl = new UniParamVM(uniParam);
            return propertyCtrl;
        }
    }
}
