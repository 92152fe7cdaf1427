using System;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    /// <summary>
    /// Names a model type the marked property-grid view model is made for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PropertyVMTypeAttribute : Attribute
    {
        public PropertyVMTypeAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
