/*
 * Integer setting with a settable range, shown as a slider by default and saved in XML as a Value
 * attribute. ValidateValue clamps it to the range.
 */
using System.Xml;
using System.Globalization;

namespace AlbeDor.CommonEntities.UniParams
{
    public class IntParam : UniParam
    {
        private int _maximum = 100;
        private int _minimum = 1;

        public IntParam(string name, string saveName, ControlParamEnum type = ControlParamEnum.Slider) : base(name, saveName, type)
        {
            // If the base setter validates, this 0 is clamped up to the default Minimum of 1.
            Value = 0;
        }
        
        public int Value
        {
            get => (int)base.Value;
            set => base.Value = value;
        }

        public int Maximum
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

        public int Minimum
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

        public static implicit operator int(IntParam param) => param?.Value ?? 0;

        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            foreach (XmlAttribute attr in attributes)
            {
                if (attr.Name == "Value")
                {
                    // Parsed as a plain integer, so text such as "2.5" makes int.Parse throw
                    // instead of rounding.
                    Value = int.Parse(attr.Value, CultureInfo.InvariantCulture);
                }
            }
        }

        public override void WriteAttributes(XmlElement el)
        {
            el.SetAttribute("Value", Value.ToString());
        }

        protected override object ValidateValue(object value)
        {
            // Convert.ToInt32 rounds non-integer numbers to the nearest integer, with halves going
            // to even (2.5 becomes 2), before clamping to the range, which is 1 to 100 by default.
            return Math.Min(Math.Max(Convert.ToInt32(value), _minimum), _maximum);
        }
    }
}
