/*
 * Plain mutable node record: a kind, two item ints, ItemsPptr and ChildrenPtr.
 */
namespace AlbeDor.Engine3D.SpatialIndex;

#nullable enable

public struct UnpackedNode
{
        public uint Kind;
        public int Item1;
        public int Item2;

        public uint ItemsPptr;

        public ChildrenPtr ChildrenPtr;
}
