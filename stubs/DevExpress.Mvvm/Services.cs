// Stand-in for DevExpress.Mvvm (not served by any registry): the view model's service container,
// written from this project's callers (MainWindowViewModel looks its splash screen service up in it).
namespace DevExpress.Mvvm
{
    /// <summary>
    /// A view model that holds services registered by its views.
    /// </summary>
    public interface ISupportServices
    {
        IServiceContainer ServiceContainer { get; }
    }

    /// <summary>
    /// Where a service is looked for: this container has no parent, so every mode looks in it.
    /// </summary>
    public enum ServiceSearchMode
    {
        PreferLocal
    }

    public interface IServiceContainer
    {
        T GetService<T>(ServiceSearchMode searchMode) where T : class;
        void RegisterService(object service);
        void UnregisterService(object service);
    }

    /// <summary>
    /// Services of one view model, registered by the views' service behaviours (ServiceBase); the
    /// latest registered service of a type is the one found.
    /// </summary>
    public class ServiceContainer : IServiceContainer
    {
        private readonly List<object> _services = new();

        /// <param name="owner">The view model the container belongs to.</param>
        public ServiceContainer(object owner)
        {
        }

        public T GetService<T>(ServiceSearchMode searchMode) where T : class
        {
            return _services.OfType<T>().LastOrDefault();
        }

        public void RegisterService(object service)
        {
            _services.Remove(service);
            _services.Add(service);
        }

        public void UnregisterService(object service)
        {
            _services.Remove(service);
        }
    }
}
