/*
 * Sets up the engineering room on top of the raster room. It reuses the lamp-based tree filtering
 * inherited from RasterRoom but replaces all three type lists with ones built around addressing
 * devices instead of rasters.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Rooms
{
    public class EngineeringRoom : RasterRoom
    {
        public EngineeringRoom(SceneManager logicalTree, ILayoutManager layoutManager, IModeAnalyzer modeAnalyzer, IProjectManager projectManager) : base(logicalTree, layoutManager, modeAnalyzer, projectManager)
        {
            //filter types
            List<Type> types = [.. Helper.GetDerivedTypes(typeof(LCSceneEntity))];
            types.AddRange(Helper.GetDerivedTypes(typeof(LCBaseCluster)));
            types.AddRange([typeof(LCAddressDeviceGroup), typeof(LCAddressDevice), typeof(LCAddressDevicePort), typeof(StoredSelection), typeof(Camera), typeof(Layer)]);
            // These assignments run after the RasterRoom constructor and overwrite the lists it
            // set, so Raster is neither filtered nor selectable in this room.
            FilterTypes = types.ToArray();

            //selectable types
            var selTypes = Helper.GetDerivedTypes(typeof(LCLamp)).ToList();
            selTypes.AddRange(Helper.GetDerivedTypes(typeof(LCBaseCluster)));
            selTypes.AddRange([typeof(LCAddressDeviceGroup), typeof(LCAddressDevice), typeof(LCAddressDevicePort), typeof(Layer), typeof(Camera)]);
            SelectableTypes = selTypes.ToArray();

            // Only the three addressing types can be removed here; cameras, layers and clusters
            // stay selectable but not removable.
            CanRemoveTypes = new Type[] { typeof(LCAddressDeviceGroup), typeof(LCAddressDevice), typeof(LCAddressDevicePort) };
        }

        public override Rooms Type => Rooms.Engineering;
    }
}
