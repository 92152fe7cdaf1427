/*
 * A string parameter that starts empty and is stored in XML as a single Value attribute.
 */
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    public class StringParam : UniParam
    {
        public new string Value
        {
            get => (string)base.Value;
            set => base.Value = value;
        }
        public StringParam(string name, string saveName, ControlParamEnum type = ControlParamEnum.TextEdit) : base(name, saveName, type)
        {
            Value = string.Empty;
        }

        public static implicit operator string(StringParam param)
        {
            // A null parameter converts to an empty string rather than null.
            return param?.Value ?? string.Empty;
        }


        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            // Only the attribute named Value is used; other attributes are ignored, and Value is
            // left unchanged if it is absent.
            foreach (XmlAttribute attribute in attributes)
            {
                if (attribute.Name == "Value")
                    Value = attribute.Value;
            }
        }

        public override void WriteAttributes(XmlElement el)
        {
            el.SetAttribute("Value", Value);
        }

        /// <summary>
        /// Returns the raw value, so printing the parameter shows its text.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
