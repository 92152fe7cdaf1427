/*
 * A three-float vector parameter stored in XML as one Value attribute in the form "X;Y;Z". Reading
 * accepts either comma or dot decimals. Any parse failure is logged and keeps the previous value.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    public class Vector3Param(string name, string saveName, ControlParamEnum type = ControlParamEnum.TextEditorWithMask) : UniParam(name, saveName, type)
    {
        public new Vector3 Value
        {
            get => (Vector3)base.Value;
            set => base.Value = value;
        }

        public static implicit operator Vector3(Vector3Param param)
        {
            return param is not null ? param.Value : Vector3.Zero;
        }

        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            foreach (XmlAttribute attribute in attributes)
            {
                if (attribute.Name == "Value")
                {
                    try
                    {
                        // Too few parts or an unparsable number throws inside getVector3 and is
                        // caught below, so Value keeps its old value.
                        Value = getVector3(attribute.Value);
                    }
                    catch (Exception exception)
                    {
                        _logger.Error(exception);
                    }
                }
            }
        }

        public override void WriteAttributes(XmlElement el)
        {
            // Numbers are formatted with the current culture, which may write decimal commas, e.g.
            // "0;1,5;-2".
            el.SetAttribute("Value", $"{Value.X};{Value.Y};{Value.Z}");
        }

        private Vector3 getVector3(string rString)
        {
            // Replacing commas with dots lets both culture forms parse, so "0;1,5;-2" gives (0,
            // 1.5, -2); parts after the third are ignored.
            var xyzStrings = rString.Split(';');
            var x = float.Parse(xyzStrings[0].Replace(",", "."), CultureInfo.InvariantCulture);
            var y = float.Parse(xyzStrings[1].Replace(",", "."), CultureInfo.InvariantCulture);
            var z = float.Parse(xyzStrings[2].Replace(",", "."), CultureInfo.InvariantCulture);
            return new Vector3(x, y, z);
        }
    }
}
