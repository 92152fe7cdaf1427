/*
 * Two marker attributes: DialogOfAttribute can carry a view-model Type, set through its
 * constructor or its property, while MainWindowAttribute carries no data.
 */
using System;

namespace AlbeDor.CommonEntities.Attributes
{
    public class DialogOfAttribute : Attribute
    {
        public DialogOfAttribute()
        {
        }

        public DialogOfAttribute(System.Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public System.Type ViewModelType { get; set; }
    }

    public class MainWindowAttribute : Attribute
    {
    }
}
