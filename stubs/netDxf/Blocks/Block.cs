// Stand-in for the netDxf library (not served by any registry): a small reader of ASCII DXF drawings,
// written from this project's callers and the public DXF reference.
using netDxf.Collections;

namespace netDxf.Blocks
{
    /// <summary>
    /// A named group of entities from the BLOCKS section, placed in the drawing by inserts.
    /// </summary>
    public class Block
    {
        public Block(string name)
        {
            Name = name;
            Entities = new EntityCollection();
        }

        public string Name { get; }

        /// <summary>
        /// Base point (codes 10/20/30): the block point that lands on the insert's position.
        /// </summary>
        public Vector3 Origin { get; set; }

        public EntityCollection Entities { get; }
    }
}
