/*
 * Describes one PropertyDictionary entry. Reads come from the dictionary's stored value. Writes go
 * to the real object's property through GetInfoByName and then update the stored value.
 */
using System;
using System.ComponentModel;

namespace AlbeDor.ViewModel.Services.DebugTools
{
    public class PropertyDictionaryPropertyDescriptor : PropertyDescriptor
    {
        private PropertyDictionary _parent;

        public PropertyDictionaryPropertyDescriptor(string propertyName, PropertyDictionary parent)
            : base(propertyName, null)
        {
            _parent = parent;
        }

        public override Type ComponentType => typeof(PropertyDictionary);

        /// <summary>
        /// The type is taken from the stored value and is null when the key is absent.
        /// </summary>
        public override Type PropertyType => _parent.ContainsKey(Name) ? _parent[Name].GetType() : null;

        public override bool IsReadOnly => false;

        public override bool CanResetValue(object component) => true;

        public override bool ShouldSerializeValue(object component) => false;

        public override object GetValue(object component)
        {
            return ((PropertyDictionary)component)[Name];
        }

        public override void SetValue(object component, object value)
        {
            var info = _parent.GetInfoByName(Name);
            // Read-only or unresolved properties are skipped silently, leaving both the object and
            // the stored value unchanged. Otherwise the object is written first, then the
            // dictionary.
            if (info.Property is null || !info.Property.CanWrite)
            {
                return;
            }

            info.Property.SetValue(info.Instance, value);
            ((PropertyDictionary)component)[Name] = value;
        }

        public override void ResetValue(object component)
        {
        }
    }
}
