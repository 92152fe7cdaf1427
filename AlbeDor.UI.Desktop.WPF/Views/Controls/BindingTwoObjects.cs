using System.ComponentModel;
using System.Reflection;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// Keeps a property of two objects equal. The first object's value is copied to the second on
    /// creation; afterwards a change notified by either side (INotifyPropertyChanged) is copied to
    /// the other one. Equal values are not copied, so the two sides do not echo each other.
    /// </summary>
    public class BindingTwoObjects
    {
        private readonly object _first;
        private readonly PropertyInfo _firstProperty;
        private readonly object _second;
        private readonly PropertyInfo _secondProperty;

        public BindingTwoObjects(object first, string firstPropertyName, object second, string secondPropertyName)
        {
            _first = first;
            _firstProperty = first.GetType().GetProperty(firstPropertyName);
            _second = second;
            _secondProperty = second.GetType().GetProperty(secondPropertyName);

            Copy(_first, _firstProperty, _second, _secondProperty);

            if (_first is INotifyPropertyChanged firstNotifier)
                firstNotifier.PropertyChanged += OnFirstPropertyChanged;
            if (_second is INotifyPropertyChanged secondNotifier)
                secondNotifier.PropertyChanged += OnSecondPropertyChanged;
        }

        private void OnFirstPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _firstProperty.Name)
                Copy(_first, _firstProperty, _second, _secondProperty);
        }

        private void OnSecondPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _secondProperty.Name)
                Copy(_second, _secondProperty, _first, _firstProperty);
        }

        private static void Copy(object from, PropertyInfo fromProperty, object to, PropertyInfo toProperty)
        {
            var value = fromProperty.GetValue(from);
            if (!Equals(value, toProperty.GetValue(to)))
                toProperty.SetValue(to, value);
        }
    }
}
