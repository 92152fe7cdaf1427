/*
 * Shows a Cartesian cluster beneath a layer. Its parent id comes from the constructor instead of
 * from the cluster, so sibling ranking in TryCompareTo uses the given id.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.ViewModel.Base;
using AlbeDor.Model.Entities.Drawable;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    /// <summary>
    /// 图层下的矩阵簇
    /// </summary>
    public class LayerCartesianClusterTreeItem : CartesianClusterTreeItem
    {
        public LayerCartesianClusterTreeItem(LCCartesianCluster obj, int parentId, FilterType filterType) : base(obj, filterType)
        {
            ParentId = parentId;
        }

        public override int ParentId { get; }
    }
}
