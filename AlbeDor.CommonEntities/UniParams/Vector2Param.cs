/*
 * A two-float vector parameter stored in XML as one Value attribute in the form "X;Y".
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    public class Vector2Param(string name, string saveName, ControlParamEnum type = ControlParamEnum.TextEditorWithMask) : UniParam(name, saveName, type)
    {
        public new Vector2 Value
        {
            get => (Vector2)base.Value;
            set => base.Value = value;
        }
        public static implicit operator Vector2(Vector2Param param)
        {
            return param is not null ? param.Value : Vector2.Zero;
        }

        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            foreach (XmlAttribute attribute in attributes)
            {
                if (attribute.Name == "Value")
                {
                    try
                    {
                        // A malformed string or one with fewer than two parts is logged and leaves
                        // Value unchanged.
                        Value = getVector2(attribute.Value);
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
            // Interpolation formats with the current culture, so a comma-decimal culture writes
            // "1,5;2" for (1.5, 2).
            el.SetAttribute("Value", $"{Value.X};{Value.Y}");
        }

        private Vector2 getVector2(string rString)
        {
            // Commas become dots before invariant parsing, so "1,5;2,25" reads as (1.5, 2.25);
            // parts after the second are ignored.
            var xyzStrings = rString.Split(';');
            var x = float.Parse(xyzStrings[0].Replace(",", "."), CultureInfo.InvariantCulture);
            var y = float.Parse(xyzStrings[1].Replace(",", "."), CultureInfo.InvariantCulture);
            return new Vector2(x, y);
        }
    }
}
