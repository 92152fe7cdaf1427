// Stand-in for DevExpress.Mvvm (not served by any registry): the base of the services a view
// declares in Interaction.Behaviors, written from this project's callers (MainWindowViewModel finds
// them through ISupportServices.ServiceContainer).
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// A service declared on a view: while attached it is registered in the ServiceContainer of the
    /// view's DataContext when that is an ISupportServices, and follows DataContext changes.
    /// </summary>
    public abstract class ServiceBase : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
            (AssociatedObject.DataContext as ISupportServices)?.ServiceContainer.RegisterService(this);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            (AssociatedObject.DataContext as ISupportServices)?.ServiceContainer.UnregisterService(this);
            base.OnDetaching();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as ISupportServices)?.ServiceContainer.UnregisterService(this);
            (e.NewValue as ISupportServices)?.ServiceContainer.RegisterService(this);
        }
    }
}
