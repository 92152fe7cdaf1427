using NLog;
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    /// <summary>
    /// One named setting value. Name is the caption shown to the user, PropertyName the key it is
    /// saved under and Type the editor that shows it. Every assignment to Value passes through
    /// ValidateValue, and a new value raises Changed with "Value".
    /// </summary>
    public abstract class UniParam
    {
        protected static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private object _value;

        protected UniParam(string name, string saveName, ControlParamEnum type)
        {
            Name = name;
            PropertyName = saveName;
            Type = type;
        }

        public event StringDelegate Changed;

        public string Name { get; set; }
        public string PropertyName { get; }
        public ControlParamEnum Type { get; }

        public object Value
        {
            get => _value;
            set
            {
                var newValue = ValidateValue(value);
                if (Equals(_value, newValue))
                    return;
                _value = newValue;
                OnChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Returns the value to store; the typed parameters clamp or convert here.
        /// </summary>
        protected virtual object ValidateValue(object value) => value;

        protected void OnChanged(params string[] propertyName)
        {
            Changed?.Invoke(this, propertyName);
        }

        public abstract void ReadAttributes(XmlAttributeCollection attributes);
        public abstract void WriteAttributes(XmlElement el);
    }
}
