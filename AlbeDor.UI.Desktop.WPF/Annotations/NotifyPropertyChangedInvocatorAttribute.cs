using System;

namespace AlbeDor.UI.Desktop.WPF.Annotations
{
    /// <summary>
    /// Marks the method that raises PropertyChanged for the property named by its argument (the
    /// member of the code annotations that CustomScroll and ScenarioTimelineControl use).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
