/*
 * Base scene object. The primary constructor fixes the name and seeds the ids and transform. All
 * the flags start false, and ResourceBunchId stays zero until it is set.
 */
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.CommonEntities
{
    public class GraphicObject(string name, int id, int parentId, int drawingDataId, Transforms transform) : IGraphicObject
    {
        public string Name { get; } = name;
        public int Id { get; set; } = id;
        public int ResourceBunchId { get; set; }
        public int ParentId { get; set; } = parentId;
        /// <summary>
        /// The mesh id comes from the drawingDataId argument.
        /// </summary>
        public int ObjectMeshId { get; set; } = drawingDataId;
        public Transforms Transform { get; set; } = transform;
        public bool Visible { get; set; }
        public bool Selected { get; set; }
        public bool Highlighted { get; set; }
        public bool Illuminable { get; set; }
        public bool IsLocked { get; set; }
    }
}
