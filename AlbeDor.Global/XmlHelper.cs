using System.Xml.Linq;

namespace AlbeDor.Global
{
    /// <summary>
    /// Reads and writes the &lt;param name="..." value="..."/&gt; elements of the repository
    /// catalogues.
    /// </summary>
    public static class XmlHelper
    {
        public const string ParamElementName = "param";
        public const string NameAttribute = "name";
        public const string ValueAttribute = "value";

        /// <summary>
        /// A null value is written as an empty string, so the attribute is always present.
        /// </summary>
        public static XElement GetParamXElement(string name, string value)
        {
            return new XElement(ParamElementName,
                new XAttribute(NameAttribute, name ?? string.Empty),
                new XAttribute(ValueAttribute, value ?? string.Empty));
        }

        /// <summary>
        /// Empty string when the element has no name attribute.
        /// </summary>
        public static string GetName(XElement element)
        {
            return element?.Attribute(NameAttribute)?.Value ?? string.Empty;
        }

        /// <summary>
        /// Empty string when the element has no value attribute.
        /// </summary>
        public static string GetValue(XElement element)
        {
            return element?.Attribute(ValueAttribute)?.Value ?? string.Empty;
        }
    }
}
