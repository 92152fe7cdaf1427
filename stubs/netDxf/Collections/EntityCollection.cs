// Stand-in for the netDxf library (not served by any registry): a small reader of ASCII DXF drawings,
// written from this project's callers and the public DXF reference.
using System.Collections;
using netDxf.Entities;

namespace netDxf.Collections
{
    /// <summary>
    /// The entities of a block, in drawing order.
    /// </summary>
    public class EntityCollection : IEnumerable<EntityObject>
    {
        private readonly List<EntityObject> _entities = new List<EntityObject>();

        internal void Add(EntityObject entity) => _entities.Add(entity);

        public IEnumerator<EntityObject> GetEnumerator() => _entities.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
