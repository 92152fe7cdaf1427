// Stand-in for DevExpress.Mvvm (not served by any registry): BindableBase, written from this
// project's callers (the tree items, the column view models, the splash screen view model).
using System.ComponentModel;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// Base of bindable view models: keeps property values by name and raises PropertyChanged when
    /// one of them changes.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The value last set under the name, or default(T) when none was set.
        /// </summary>
        protected T GetValue<T>(string propertyName)
        {
            return _values.TryGetValue(propertyName, out var value) ? (T)value : default;
        }

        /// <summary>
        /// Stores the value under the name and raises PropertyChanged; an equal value changes
        /// nothing and returns false.
        /// </summary>
        protected bool SetValue<T>(T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(GetValue<T>(propertyName), value))
                return false;
            _values[propertyName] = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertiesChanged(params string[] propertyNames)
        {
            foreach (var propertyName in propertyNames)
                RaisePropertyChanged(propertyName);
        }
    }
}
