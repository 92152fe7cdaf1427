/*
 * Base view model for a parameter: it copies the model's name, passes Value and Type through to
 * the model, and relays each property-name list from the model's Changed event as property change
 * notifications so the view stays in step.
 */
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.ViewModel.Base;
using System;
using UI_Strings = AlbeDor.UI.Strings;


namespace AlbeDor.ViewModel.ParamVM
{
    public class UniParamVM : Notifier
    {
        private string _displayName;
        
        private UniParam _model;

        public UniParamVM(UniParam model)
        {
            _model = model;
            Name = _model.Name;
            _model.Changed += ModelOnChanged;
        }

        /// <summary>
        /// Leaves the model unset; SkyBoxParamVM uses this constructor and supplies its own Type
        /// and values.
        /// </summary>
        public UniParamVM() { }
        public virtual ControlParamEnum Type => _model.Type;
        public bool IsReadonly { get; set; }
        public string Name { get; set; }
        
        public virtual object Value
        {
            get { return _model.Value; }
            set { _model.Value = value;}
        }

        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(_displayName)) return _displayName;
                return _model.Name;
            }
            set => _displayName = value;
        }

        private void ModelOnChanged(object sender, params string[] propertyNames)
        {
            NotifyPropertiesChanged(propertyNames);
        }
    }
}
