/*
 * Colour setting holding an RGB. It is saved in XML as "R;G;B" and can be converted to an RGB or
 * to a normalized Vector4.
 */
using AlbeDor.CommonEntities.Color;
using System.Globalization;
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    public class ColorParam : UniParam
    {
        public ColorParam(string name, string saveName, ControlParamEnum type = ControlParamEnum.PopupColorEdit) :
            base(name, saveName, type) {}
        public RGB Value
        {
            get => (RGB)base.Value;
            set => base.Value = value;
        }

       public static implicit operator System.Numerics.Vector4(ColorParam param)
        {
            // Each byte channel is divided by 255 and alpha is fixed at 1, so 255;128;0 becomes
            // (1, about 0.502, 0, 1).
            return new System.Numerics.Vector4
            {
                X = param.Value.R / 255f,
                Y = param.Value.G / 255f,
                Z = param.Value.B / 255f,
                W = 1
            };
        }

        /// <summary>
        /// A null parameter converts to a default RGB.
        /// </summary>
        public static implicit operator RGB(ColorParam param) => param?.Value ?? new RGB();

        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            foreach (XmlAttribute attr in attributes)
            {
                if(attr.Name == "Value" && !string.IsNullOrEmpty(attr.Value))
                {
                    // Empty pieces are dropped, so "10;;20;30" still yields three parts. Any other
                    // count leaves the value unchanged.
                    var rgbStringSplit = attr.Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if(rgbStringSplit.Length == 3)
                    {
                        var elements = new float[3];
                        for (int i = 0; i < 3; i++)
                            elements[i] = float.Parse(rgbStringSplit[i].Replace(",", "."), CultureInfo.InvariantCulture);
                        Value = new RGB((byte)elements[0], (byte)elements[1], (byte)elements[2]);
                    }
                }
            }
        }

        public override void WriteAttributes(XmlElement el)
        {
            el.SetAttribute("Value", $"{Value.R};{Value.G};{Value.B}");
        }
    }
}
