/*
 * Property descriptor bound to one fixed component: it reads and writes through the wrapped
 * descriptor, takes display name and category from a ControlDescription attribute, and reports
 * value changes either through a matching NameChanged event or through INotifyPropertyChanged.
 * Every member that takes a component argument ignores it and uses the component captured at
 * construction.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using AlbeDor.ViewModel.Utils;

namespace AlbeDor.ViewModel.Base
{
    public class CustomPropertyDescriptor : PropertyDescriptor
    {
        private readonly object _component;
        private readonly PropertyDescriptor _pd;
        private EventDescriptor _realChangedEvent = null;
        private EventDescriptor _realIPropChangedEvent = null;

        public CustomPropertyDescriptor(object component, PropertyDescriptor pd, Attribute attribute)
            : base(pd, new[] { attribute })
        {
            _component = component;
            _pd = pd;
            var controlDescription = attribute as ControlDescription;
            // When the attribute is not a ControlDescription, both values stay null.
            DisplayName = controlDescription?.DisplayName;
            Category = controlDescription?.Category;
        }

        public override string DisplayName { get; }
        public override string Category { get; }
        public override string Name => base.Name;

        public override bool SupportsChangeEvents
        {
            // True when the component type has a NameChanged event or implements
            // INotifyPropertyChanged.
            get { return IPropChangedEventValue != null || ChangedEventValue != null; }
        }


        public override void AddValueChanged(object component, EventHandler handler)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            var changed = ChangedEventValue;
            // A handler of the exact delegate type of that event, say a WidthChanged event for a
            // property named Width, is attached straight to it and bypasses the base list.
            if (changed != null && changed.EventType.IsInstanceOfType(handler))
            {
                changed.AddEventHandler(_component, handler);
                return;
            }

            // GetValueChangedHandler returns the handlers already stored for the component, so
            // PropertyChanged is subscribed only with the first handler and not again for later
            // ones.
            var iSupportInitializeNotification = GetValueChangedHandler(_component);
            if (iSupportInitializeNotification == null)
                // Only hook if isn't already listening for changes because CanRaiseChanges == true.
                IPropChangedEventValue?.AddEventHandler(_component, new PropertyChangedEventHandler(OnINotifyPropertyChanged));
            // always add the handler this way - correctly handles all cases
            base.AddValueChanged(_component, handler);
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get { return _component.GetType(); }
        }

        public override object GetValue(object component)
        {
            return _pd.GetValue(_component);
        }

        public override bool IsReadOnly { get; }

        public override Type PropertyType { get { return _pd.PropertyType; } }

        public override void ResetValue(object component)
        {
            _pd.SetValue(_component, null);
        }

        public override void SetValue(object component, object value)
        {
            _pd.SetValue(_component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override string ToString()
        {
            return Description;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        private EventDescriptor ChangedEventValue
        {
            get
            {
                // The lookup repeats on each read while no such event exists, because a null
                // result is not cached.
                if (_realChangedEvent == null)
                    _realChangedEvent = TypeDescriptor.GetEvents(ComponentType)[string.Format(CultureInfo.InvariantCulture, "{0}Changed", new object[] { Name })];
                return _realChangedEvent;
            }
        }
        private EventDescriptor IPropChangedEventValue
        {
            get
            {
                if (this._realIPropChangedEvent is EventDescriptor)
                    return this._realIPropChangedEvent;
                // Only components implementing INotifyPropertyChanged get the event; for others it
                // stays null and SupportsChangeEvents depends on the NameChanged event alone.
                if (typeof(INotifyPropertyChanged).IsAssignableFrom(this.ComponentType))
                    this._realIPropChangedEvent = TypeDescriptor.GetEvents(typeof(INotifyPropertyChanged))["PropertyChanged"];
                return this._realIPropChangedEvent;
            }
            set
            {
                this._realIPropChangedEvent = value;
            }
        }

        private void OnINotifyPropertyChanged(object component, PropertyChangedEventArgs e)
        {
            // A null or empty property name means all properties changed; otherwise names compare
            // case-insensitively, so a change reported for width still counts for Width.
            // OnValueChanged then calls the handlers added through the base list.
            if (string.IsNullOrEmpty(e.PropertyName) || string.Compare(e.PropertyName, Name, true, CultureInfo.InvariantCulture) == 0)
            {
                OnValueChanged(_component, e);
            }
        }

    }
}
