/*
 * Enum setting saved in XML as the enum type's short name plus the value's name. Reading applies a
 * value only when both match the configured EnumType. Map is only stored here.
 */
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    public class EnumParam : UniParam
    {
        public EnumParam(string name, string saveName, Type enumtype, Dictionary<Enum, string>? map = null,
            ControlParamEnum type = ControlParamEnum.ComboBoxEdit) : base(name, saveName, type)
        {
            EnumType = enumtype;
            Map = map;
        }
        public Enum Value
        {
            get => (Enum)base.Value;
            set => base.Value = value;
        }
        public Type EnumType { get; set; }
        public Dictionary<Enum, string>? Map { get; set; }
        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            var attr =
                attributes.Cast<XmlAttribute>().FirstOrDefault(a => a.Name == "EnumType");
            // A missing or different EnumType attribute skips the whole read, so values saved for
            // another enum are ignored.
            if (attr == null || attr.Value != EnumType.Name)
                return;

            attr =
                attributes.Cast<XmlAttribute>().FirstOrDefault(a => a.Name == "Value");
            if (attr == null)
                return;

            // Values are matched by name, and a name not found in the enum leaves Value unchanged.
            foreach (var value in EnumType.GetEnumValues())
            {
                if (value.ToString() == attr.Value)
                {
                    Value = (Enum)value;
                    break;
                }
            }
        }

        public override void WriteAttributes(XmlElement el)
        {
            el.SetAttribute("EnumType", EnumType.Name);
            el.SetAttribute("Value", Value.ToString());
        }
    }
}
