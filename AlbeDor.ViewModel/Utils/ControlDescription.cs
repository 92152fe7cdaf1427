/*
 * An attribute whose settable properties describe how a property is edited in a property panel.
 * Any property not set keeps its type default; for example, Minimum and Maximum stay 0.
 */
using System;

namespace AlbeDor.ViewModel.Utils
{
    /// <summary>
    /// Атрибут для описания отображения свойства в панели свойств DataGrid
    /// </summary>
    public class ControlDescription : System.Attribute
    {
        public string PropertyName { get; set; }
        public ControlEnum Control { get; set; }
        public MaskEnum MaskType { get; set; }
        public string Mask { get; set; }
        public string Category { get; set; }
        public string DisplayName { get; set; }
        public bool IsEnabled { get; set; } = true;
        public object ItemSource { get; set; }
        public float Maximum { get; set; }
        public float Minimum { get; set; }
        /// <summary>
        /// Unless set, controls are enabled and the tick step is 0.01.
        /// </summary>
        public float TickFrequency { get; set; } = 0.01f;
        public Action Action { get; set; }
        public string ActionTitle { get; set; }
        public string NullText { get; set; }
    }
}
