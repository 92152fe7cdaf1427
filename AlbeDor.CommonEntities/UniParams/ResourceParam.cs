/*
 * String setting with no editor control by default. It is written as is to the XML Value attribute
 * and read back unchanged.
 */
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    public class ResourceParam : UniParam
    {
        public ResourceParam(string name, string saveName, ControlParamEnum type = ControlParamEnum.None) : base(name, saveName, type) {}
        public string Value
        {
            get => (string)base.Value;
            set => base.Value = value;
        }

        /// <summary>
        /// Converts to the stored string as is, which may be null.
        /// </summary>
        public static implicit operator string(ResourceParam param) => param.Value;

        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            foreach (XmlAttribute attr in attributes)
            {
                if (attr.Name == "Value")
                {
                    Value = attr.Value;
                }
            }
        }

        public override void WriteAttributes(XmlElement el)
        {
            el.SetAttribute("Value", Value);
        }
    }
}
