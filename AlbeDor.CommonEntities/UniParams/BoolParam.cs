/*
 * Boolean setting saved as an XML Value attribute of "1" or "0". Reading ignores any other text
 * and keeps the current value, and converting a null parameter to bool gives false.
 */
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    public class BoolParam : UniParam
    {
        public bool Value
        {
            get => (bool)base.Value;
            set => base.Value = value;
        }

        public BoolParam(string name, string saveName, ControlParamEnum type = ControlParamEnum.CheckEdit) : base(name, saveName, type) { }

        public static implicit operator bool(BoolParam param) => param?.Value ?? false;

        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            foreach (XmlAttribute attr in attributes)
            {
                if (attr.Name == "Value")
                {
                    if (attr.Value == "0")
                        Value = false;
                    else if (attr.Value == "1")
                        Value = true;
                }
            }
        }

        public override void WriteAttributes(XmlElement el)
        {
            // Writes the same 1/0 form that ReadAttributes accepts, so a saved value reads back
            // unchanged.
            el.SetAttribute("Value", Value ? "1" : "0");
        }
    }
}
