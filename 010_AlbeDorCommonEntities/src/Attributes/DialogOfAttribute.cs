using System;

namespace AlbeDor.CommonEntities.Attributes
{
    public class DialogOfAttribute : Attribute
    {
        /// <summary>
        /// View model type paired with the marked dialog; null unless set.
        /// </summary>
        public System.Type ViewModelType { get; set; }
    }

    public class MainWindowAttribute : Attribute
    {
    }
}
