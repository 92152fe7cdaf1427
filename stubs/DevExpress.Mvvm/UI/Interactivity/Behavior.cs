// Stand-in for DevExpress.Mvvm (not served by any registry): the behaviours of
// DevExpress.Mvvm.UI.Interactivity, written from this project's callers (the text editor
// behaviours, CustomTextEdit, MainWindow's services).
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity
{
    /// <summary>
    /// A piece of behaviour attached to one element through Interaction.Behaviors. It is a
    /// Freezable so that bindings on it find the element's DataContext.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// Attaches to the element; attaching again to the same element does nothing.
        /// </summary>
        public void Attach(DependencyObject associatedObject)
        {
            if (ReferenceEquals(AssociatedObject, associatedObject))
                return;
            Detach();
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject is null)
                return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// A behaviour for elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public new T AssociatedObject => (T)base.AssociatedObject;
    }
}
