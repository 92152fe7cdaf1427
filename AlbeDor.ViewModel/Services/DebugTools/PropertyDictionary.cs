/*
 * Exposes the dictionary's keys as bindable properties for a debug property grid. GetProperties
 * creates one PropertyDictionaryPropertyDescriptor per key, and the other descriptor members defer
 * to TypeDescriptor defaults. Keys have the form "instanceKey.PropertyName". GetInfoByName splits
 * a key and looks the instance up in Instances, so writes through a descriptor can reach the real
 * object. RefreshCollection raises a Reset change so bound views re-read every entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;

namespace AlbeDor.ViewModel.Services.DebugTools
{
    public class PropertyDictionary : Dictionary<string, object>, INotifyCollectionChanged, ICustomTypeDescriptor
    {
        public PropertyDictionary() : base() { }

        #region public prop

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region internal prop

        /// <summary>
        /// Maps the part of a key before its last dot to the object whose property the key names.
        /// It must be set before GetInfoByName is used.
        /// </summary>
        internal Dictionary<string, object> Instances { get; set; }

        #endregion

        #region private methods

        internal Info GetInfoByName(string name)
        {
            // The split happens at the last dot, so "a.b.C" gives instance key "a.b" and property
            // "C". Every name must therefore contain a dot, and its instance key must exist in
            // Instances. A null instance or an unknown property name yields a null Property.
            var lastIndex = name.LastIndexOf('.');
            var first = name.Remove(lastIndex, name.Length - lastIndex);
            var last = name.Remove(0, lastIndex + 1);
            var instance = Instances[first];
            var instanceType = instance?.GetType();
            PropertyInfo propertyInfo = instanceType?.GetProperty(last);
            return new Info
            {
                Instance = instance,
                Property = propertyInfo
            };
        }

        #endregion

        #region public methods

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attributes argument is ignored, so the overload without it returns the same set.
            var properties = new List<PropertyDictionaryPropertyDescriptor>();
            foreach (var p in Keys)
            {
                properties.Add(new PropertyDictionaryPropertyDescriptor(p, this));
            }
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public void RefreshCollection()
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private object UpdateProperty(string name)
        {
            var info = GetInfoByName(name);
            return info.Property.GetValue(info.Instance);
        }

        #endregion

        #region implement ICustomTypeDescriptor

        string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);

        string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);

        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;

        #endregion
    }
}
