/*
 * Float setting with a settable range that ValidateValue clamps to, saved in XML as a Value
 * attribute. Minimum and Maximum raise change notifications.
 */
using System.Globalization;
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    public class FloatParam : UniParam
    {
        public int Precision {  get; set; } = 2;
        private float _maximum = 100;
        private float _minimum = 1;

        public FloatParam(string name, string saveName, ControlParamEnum type = ControlParamEnum.TextEditorWithMask) : base(name, saveName, type) {}     
        public float Value
        {
            get => (float)base.Value;
            set => base.Value = value;
        }

        public float Maximum
        {
            get => _maximum;
            set
            {
                if (Math.Abs(_maximum - value) > 0)
                {
                    _maximum = value;
                    OnChanged(nameof(Maximum));
                }
            }
        }

        public float Minimum
        {
            get => _minimum;
            set
            {
                if (Math.Abs(_minimum - value) > 0)
                {
                    _minimum = value;
                    OnChanged(nameof(Minimum));
                }
            }
        }

        protected override object ValidateValue(object value)
        {
            // Clamps to [Minimum, Maximum], which default to 1 and 100, so 150 becomes 100 and 0.5
            // becomes 1. The bound setters here do not re-clamp the stored value.
            return Math.Min(Math.Max(Convert.ToSingle(value), _minimum), _maximum);
        }

        /// <summary>
        /// A null parameter converts to 0.
        /// </summary>
        public static implicit operator float(FloatParam param) => param?.Value ?? 0;

        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            foreach (XmlAttribute attr in attributes)
            {
                if(attr.Name == "Value")
                {
                    // Commas become dots, so "2,5" and "2.5" both read as 2.5. Text that is not a
                    // number makes float.Parse throw.
                    Value = float.Parse(attr.Value.Replace(",", "."), CultureInfo.InvariantCulture);
                }
            }
        }

        public override void WriteAttributes(XmlElement el)
        {
            el.SetAttribute("Value", Value.ToString());
        }
    }
}
