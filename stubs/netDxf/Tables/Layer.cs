// Stand-in for the netDxf library (not served by any registry): a small reader of ASCII DXF drawings,
// written from this project's callers and the public DXF reference.
namespace netDxf.Tables
{
    /// <summary>
    /// The layer an entity is drawn on (group code 8); "0" when the drawing names none.
    /// </summary>
    public class Layer
    {
        public Layer(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
