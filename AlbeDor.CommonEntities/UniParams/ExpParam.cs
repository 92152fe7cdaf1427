/*
 * Keeps an exponential slider position and its float value in step. Changing InputParameter,
 * Minimum, Maximum or Step recomputes Value from the position. Assigning Value while validation is
 * on clamps the value and recomputes the position. The _validate flag separates these two
 * directions so neither undoes the other.
 */
using System.Globalization;
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    /// <summary>
    /// Float setting edited on an exponential slider: InputParameter is the slider position and
    /// Value = Minimum * k^InputParameter, where k = (Maximum/Minimum)^(1/Step).
    /// </summary>
    public class ExpParam : UniParam
    {
        private float _inputParameter = 0;
        private int _numberSymbolAfterComma = 3;
        private float _maximum = 100000;
        private float _minimum = 0.01f;
        private float _step = 100;
        /// <summary>
        /// Cleared only while UpdateValue assigns Value, so ValidateValue passes that value through
        /// unclamped and leaves the slider position as it is.
        /// </summary>
        private bool _validate = true;

        public int Precision { get; set; } = 3;
        public ExpParam(string name, string saveName, ControlParamEnum type = ControlParamEnum.ExpSlider) : base(name, saveName, type)
        { }
        public float Value
        {
            get => (float)base.Value;
            set => base.Value = value;
        }

        public int NumberSymbolAfterComma
        {
            get => _numberSymbolAfterComma;
            set
            {
                // Negative counts are ignored and the previous count is kept.
                if (value >= 0)
                    _numberSymbolAfterComma = value;
            }
        }

        public float Maximum
        {
            get => _maximum;
            set
            {
                // Any change re-derives Value from the unchanged InputParameter, so the slider
                // stays put and the value moves.
                if (Math.Abs(_maximum - value) > 0)
                {
                    _maximum = value;
                    OnChanged(nameof(Maximum));
                    UpdateValue();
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
                    UpdateValue();
                }
            }
        }

        public float Step
        {
            get => _step;
            set
            {
                if (Math.Abs(_step - value) > 0)
                {
                    _step = value;
                    OnChanged(nameof(Step));
                    UpdateValue();
                }
            }
        }

        public float InputParameter
        {
            get => _inputParameter;
            set
            {
                _inputParameter = value;
                OnChanged(nameof(InputParameter));
                UpdateValue();
            }
        }

        protected override object ValidateValue(object value)
        {
            if (_validate)
            {
                var val = Convert.ToSingle(value);
                val = Math.Max(val, _minimum);
                val = Math.Min(val, _maximum);
                // The position is the log of val/min in base k. With the defaults, k = 10^0.07 ≈
                // 1.175, so a value of 1 gives a position of 2/0.07 ≈ 28.6.
                _inputParameter = (float)Math.Log(val / _minimum, GetCoefficient());
                OnChanged(nameof(InputParameter));
                return val;
            }
            return value;
        }

        void UpdateValue()
        {
            _validate = false;
            // This is the inverse of ValidateValue. With the defaults, a position of 50 gives 0.01
            // × 10^3.5 ≈ 31.6, and a position of 100 gives the maximum of 100000.
            Value = _minimum * (float)Math.Pow(GetCoefficient(), _inputParameter);
            OnChanged(nameof(Value));
            _validate = true;
        }

        public static implicit operator float(ExpParam param) => Convert.ToSingle(param?.Value ?? 0);

        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            var attr =
                attributes.OfType<XmlAttribute>().FirstOrDefault(a => a.Name == "Value");
            if (attr is not null)
            {
                // Commas become dots so that values written under a decimal-comma culture still
                // parse.
                Value = float.Parse(attr.Value.Replace(",", "."), CultureInfo.InvariantCulture);
            }
        }

        public override void WriteAttributes(XmlElement el)
        {
            el.SetAttribute("Value", Value.ToString());
        }

        float GetCoefficient()
        {
            // Returns 0 when Step or Minimum is not positive, in which case UpdateValue yields 0
            // for any positive position.
            return _step <= 0 || _minimum <= 0 ? 0 : (float)Math.Pow((_maximum / _minimum), 1 / _step);
        }
    }
}
