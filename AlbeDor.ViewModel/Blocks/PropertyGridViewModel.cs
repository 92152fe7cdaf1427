/*
 * Exposes a selected view model to a property grid as a curated list of property descriptors
 * instead of its raw members. The view model supplies, per visual appearance, a list of control
 * descriptions naming properties, possibly as dotted paths into nested objects, which are resolved
 * through TypeDescriptor and wrapped in CustomPropertyDescriptor. Because the class implements
 * ICustomTypeDescriptor and returns that list from GetProperties, a grid bound to it sees the
 * curated properties rather than the class's own members. SetSelection swaps the Refresh
 * subscription to the new view model and recomputes Properties and ShowCategory; a Refresh from
 * the view model rebuilds Properties only.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;
using System.ComponentModel;

namespace AlbeDor.ViewModel.Blocks
{
    public class PropertyGridViewModel : BlockVM, ICustomTypeDescriptor
    {
        /// <summary>
        /// Current selection; null when nothing is selected, in which case Properties is null too.
        /// </summary>
        private IVisualAppearence _viewModel;
        private VisualAppearenceTypes _activeAppearance;
        private PropertyDescriptor[] _properties;
        private bool _showCategory;

        public PropertyGridViewModel()
        {
            // Properties stays null until SetSelection is called with a view model.
            _properties = null;
        }

        public PropertyDescriptor[] Properties
        {
            get
            {
                return _properties;
            }
            set
            {
                _properties = value;
                NotifyPropertyChanged("Properties");
            }
        }

        public IVisualAppearence GetObjectVM()
        {
            return _viewModel;
        }
        /// <summary>
        /// The old view model is unsubscribed and, if it is IDisposable and a different instance,
        /// disposed; reselecting the same instance keeps it alive. A null selection clears
        /// Properties and leaves ShowCategory unchanged.
        /// </summary>
        public void SetSelection(IVisualAppearence viewModel, VisualAppearenceTypes activeAppearance)
        {
            _activeAppearance = activeAppearance;
            if (_viewModel != null)
            {
                _viewModel.Refresh -= _viewModel_Refresh;
                if (_viewModel is IDisposable disposable && !ReferenceEquals(_viewModel, viewModel))
                {
                    disposable.Dispose();
                }
            }
            _viewModel = viewModel;
            if (_viewModel == null)
            {
                Properties = null;
                return;
            }
            Properties = GetCurrentProperties().ToArray();
            // Categories are shown only when more than one distinct category exists, e.g. all
            // "Common" gives false, "Common" and "Size" gives true; an empty list gives false.
            ShowCategory = Properties.Select(x => x.Category).Distinct().Count() > 1;
            _viewModel.Refresh += _viewModel_Refresh;
        }

        public bool ShowCategory
        {
            get
            {
                return _showCategory;
            }
            set
            {
                _showCategory = value;
                NotifyPropertyChanged("ShowCategory");
            }
        }

        private void _viewModel_Refresh(object sender, EventArgs e)
        {
            // The handler is detached during the rebuild so a Refresh raised while properties are
            // read does not re-enter it; ShowCategory is not recomputed here.
            _viewModel.Refresh -= _viewModel_Refresh;
            Properties = GetCurrentProperties().ToArray();
            _viewModel.Refresh += _viewModel_Refresh;
        }

        private List<PropertyDescriptor> GetCurrentProperties()
        {
            // None is treated as Standart so a map is always requested for a concrete appearance.
            var mode = _activeAppearance == VisualAppearenceTypes.None ? VisualAppearenceTypes.Standart : _activeAppearance;
            // The map's order becomes the order of Properties; names that cannot be resolved are
            // skipped.
            List<ControlDescription> visualItems = _viewModel.GetVisualAppearenceMap(mode);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(_viewModel);
            List<PropertyDescriptor> visualProperties = new List<PropertyDescriptor>();
            foreach (var item in visualItems)
            {
                //find property by name
                var (property, value) = FindPropertyDescriptor(_viewModel, item.PropertyName, properties);
                if ((property != null))
                {
                    // The value passed is the object that owns the property, the nested object for
                    // a dotted path.
                    PropertyDescriptor customPropertyDescriptor = new Base.CustomPropertyDescriptor(value, property, item);
                    visualProperties.Add(customPropertyDescriptor);
                }
            }
            return visualProperties;
        }

        /// <summary>
        /// Returns the descriptor together with its owner. A dotted name is walked segment by
        /// segment on the current object, descending into each value except the last; e.g.
        /// "Material.Color" finds Material on the view model, reads its value, then finds Color
        /// there and returns (Color, material object). A null intermediate value gives a null
        /// descriptor. A plain name is looked up in the precomputed collection and the owner stays
        /// obj.
        /// </summary>
        private static KeyValuePair<PropertyDescriptor, object> FindPropertyDescriptor(object obj, string name, PropertyDescriptorCollection properties)
        {
            PropertyDescriptor property = null;
            if (name.Contains('.'))
            {
                var parts = name.Split(".".ToCharArray());
                for (int i = 0; i < parts.Length; i++)
                {
                    property = TypeDescriptor.GetProperties(obj).Find(parts[i], false);
                    if (property != null && i < parts.Length - 1)
                    {
                        var next = property.GetValue(obj);
                        if (next == null)
                        {
                            property = null;
                            break;
                        }
                        obj = next;
                    }
                }
            }
            else
            {
                property = properties.Find(name, false);
            }
            return new KeyValuePair<PropertyDescriptor, object>(property, obj);
        }

        #region ICustomTypeDescriptor

        /// <summary>
        /// Attributes are ignored; the grid gets whatever Properties currently holds.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return new PropertyDescriptorCollection(Properties);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return null;
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return null;
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// Every curated descriptor reports this view model as its owner.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion
    }
}
