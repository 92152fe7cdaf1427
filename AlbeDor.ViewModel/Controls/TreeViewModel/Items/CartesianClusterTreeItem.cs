/*
 * Shows a Cartesian cluster with the cluster icon pair and a label built from the cluster's name,
 * instance count and dimensions.
 */
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Entities.Base;

using System.ComponentModel;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Commands;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class CartesianClusterTreeItem : SceneObjectTreeItem
    {
        public CartesianClusterTreeItem(
            LCCartesianCluster obj,
            FilterType filterType)
            : base(
                  obj,
                  TreeIcons.Cluster,
                  TreeIcons.ClusterLock,
                  filterType)
        {
            _cluster = obj;
        }

        private LCCartesianCluster _cluster;
        /// <summary>
        /// Formatted through Resources.ClusterOf, with the name, GetCountOfInstance and
        /// Dimensions.GetDisplayString as arguments 0 to 2. Once UnsubscribeFromAllEvents clears
        /// the field, the label is empty.
        /// </summary>
        public override string DisplayName =>
            _cluster != null ?
            string.Format(Resources.ClusterOf, _cluster.Name, _cluster.GetCountOfInstance, _cluster.Dimensions.GetDisplayString) : string.Empty;


        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            _cluster = null;
        }
    }
}
