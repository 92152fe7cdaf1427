/*
 * A fixed-length string array parameter whose length is set once in the constructor. Remove and
 * Clear blank slots to empty strings instead of shrinking the array. Entries are written to XML as
 * attributes V_1, V_2, and so on, and read back by position.
 */
using System.Linq;
using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    public class StringArrayParam : UniParam
    {
        public new string[] Value
        {
            get => (string[])base.Value;
            set => base.Value = value;
        }
        public StringArrayParam(string name, string saveName, int size, ControlParamEnum type = ControlParamEnum.None) : base(name, saveName, type)
        {
            Value = new string[size];
        }
        public static implicit operator string[] (StringArrayParam param)
        {
            return param.Value;
        }

        public void Remove(string str)
        {
            // Every matching slot is blanked, so duplicates all go; a null str throws when the
            // array has any elements.
            for (int i = 0; i < Value.Length; i++)
            {
                var item = Value[i];
                if (str.Equals(item))
                    Value[i] = string.Empty;
            }
        }
        /// <summary>
        /// True whenever the array has length above zero, even if every slot is blank.
        /// </summary>
        public bool Any()
        {
            return Value.Any();
        }
        public bool Contains(string str)
        {
            // Null, empty or whitespace queries return false, so blank slots never count as
            // matches.
            if (string.IsNullOrWhiteSpace(str))
                return false;
            return Value.Contains(str);
        }

        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            // Attributes fill slots in document order regardless of their names; more attributes
            // than the array length throw IndexOutOfRangeException.
            var count = 0;
            foreach (XmlAttribute attribute in attributes)
            {
                Value[count] = attribute.Value;
                count++;
            }
        }

        public override void WriteAttributes(XmlElement el)
        {
            if (Value != null && Value.Any())
            {
                var i = 1;
                foreach (var attrStr in Value)
                {
                    // Blank slots are written too, which keeps each value at its position when
                    // read back.
                    el.SetAttribute("V_" + i, attrStr);
                    i++;
                }
            }
        }

        public void Clear()
        {
            for (int i = 0; i < Value.Length; i++)
                Value[i] = string.Empty;
        }
    }
}
