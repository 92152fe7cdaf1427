// Stand-in for the netDxf library (not served by any registry): a small reader of ASCII DXF drawings,
// written from this project's callers and the public DXF reference.
namespace netDxf.Tables
{
    /// <summary>
    /// Nothing reads layers; the type keeps the namespace that FakeColorControl names in a using.
    /// </summary>
    public class Layer
    {
    }
}
