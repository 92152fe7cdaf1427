using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex
{
    partial class OctreeNode
    {
        /// <summary>
        /// A cell inside the frustum gives its whole subtree; a cell that crosses it gives the
        /// items whose own boxes reach into the frustum and passes on to its children.
        /// </summary>
        void RecursiveGetVisibles(in VisiblesParams param)
        {
            switch (param.BoundingFrustum.Contains(_cell))
            {
                case ContainmentType.Contains:
                    param.ItemsDistances.UnionWith(GetAllItemIds());
                    break;
                case ContainmentType.Intersects:
                    foreach (var item in _items)
                    {
                        if (param.BoundingFrustum.Contains(param.GetBox(item)) != ContainmentType.Disjoint)
                        {
                            param.ItemsDistances.Add(item);
                        }
                    }

                    foreach (var child in _children)
                    {
                        child?.RecursiveGetVisibles(in param);
                    }
                    break;
            }
        }
    }
}
