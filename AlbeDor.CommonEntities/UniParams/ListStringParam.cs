using System.Xml;

namespace AlbeDor.CommonEntities.UniParams
{
    /// <summary>
    /// A list of strings, newest first (recent files, favourites), holding at most LimitCount
    /// entries. Saved as attributes V_1, V_2... in list order.
    /// </summary>
    public class ListStringParam : UniParam
    {
        public ListStringParam(string name, string saveName, ControlParamEnum type = ControlParamEnum.None) : base(name, saveName, type)
        {
            Value = new List<string>();
        }

        public new List<string> Value
        {
            get => (List<string>)base.Value;
            set => base.Value = value;
        }

        /// <summary>
        /// Zero or less means no limit.
        /// </summary>
        public int LimitCount { get; init; }

        public static implicit operator List<string>(ListStringParam param) => param?.Value;

        /// <summary>
        /// Moves the string to the front, or puts it there, and drops the oldest entries beyond
        /// LimitCount.
        /// </summary>
        public void AddToStart(string str)
        {
            Value.Remove(str);
            Value.Insert(0, str);
            if (LimitCount > 0 && Value.Count > LimitCount)
                Value.RemoveRange(LimitCount, Value.Count - LimitCount);
            OnChanged(nameof(Value));
        }

        public void Remove(string str)
        {
            if (Value.Remove(str))
                OnChanged(nameof(Value));
        }

        public bool Contains(string str) => Value.Contains(str);

        public bool Any() => Value.Count > 0;

        public override void ReadAttributes(XmlAttributeCollection attributes)
        {
            var list = new List<string>();
            foreach (XmlAttribute attribute in attributes)
            {
                if (LimitCount > 0 && list.Count >= LimitCount)
                    break;
                list.Add(attribute.Value);
            }
            Value = list;
        }

        public override void WriteAttributes(XmlElement el)
        {
            var i = 1;
            foreach (var str in Value)
            {
                el.SetAttribute("V_" + i, str);
                i++;
            }
        }
    }
}
