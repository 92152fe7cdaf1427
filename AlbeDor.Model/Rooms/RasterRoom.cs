/*
 * Sets up the raster room and narrows the inherited tree and selection filters to lamp-related
 * content. The constructor fills three type lists. FilterTree and FilterSelectableObjects first
 * apply the base tree filter, then keep only items tied to lamps or listed as selectable.
 * Subclasses inherit both filters but may replace the lists, and FilterSelectableObjects reads
 * whichever SelectableTypes is current.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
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
    public class RasterRoom : Room
    {
        public RasterRoom(SceneManager logicalTree, ILayoutManager layoutManager, IModeAnalyzer modeAnalyzer, IProjectManager projectManager) : base(logicalTree, layoutManager, modeAnalyzer, projectManager)
        {
            //filter types
            List<Type> types = [.. Helper.GetDerivedTypes(typeof(LCSceneEntity))];
            types.AddRange(Helper.GetDerivedTypes(typeof(LCBaseCluster)));
            types.AddRange([typeof(Raster), typeof(Camera), typeof(StoredSelection), typeof(Layer)]);
            FilterTypes = [.. types];

            //selectable types
            var selTypes = Helper.GetDerivedTypes(typeof(LCLamp)).ToList();
            selTypes.AddRange(Helper.GetDerivedTypes(typeof(LCBaseCluster)));
            selTypes.AddRange([typeof(Raster), typeof(Camera), typeof(StoredSelection), typeof(Layer)]);
            SelectableTypes = [.. selTypes];

            CanRemoveTypes = [typeof(Raster), typeof(Camera), typeof(StoredSelection)];
        }

        public override Rooms Type => Rooms.Raster;

        public override IEnumerable<LCObject> FilterTree(IEnumerable<LCObject> coll)
        {
            var input = base.FilterTree(coll).ToList();
            var output = new List<LCObject>();
            foreach (var item in input)
            {
                // Non-scene objects always pass. A scene object passes if any lamp sits below it
                // or above it, so a lamp's parent group and a lamp's own sub-parts both stay,
                // while a group with no lamp anywhere in its branch is dropped.
                if (item is not LCSceneObject sceneObject
                    || sceneObject.GetAllLCObjects<LCLamp>().Any() || sceneObject.GetAllParents().OfType<LCLamp>().Any())
                    output.Add(item);
            }
            return output;
        }

        public override IEnumerable<LCObject> FilterSelectableObjects(IEnumerable<LCObject> coll)
        {
            var tree = base.FilterTree(coll).ToList();
            var output = new List<LCObject>();
            foreach (var item in tree)
            {
                // The type check is exact, so a subclass of a listed type passes only when it has
                // a lamp among its children.
                if (SelectableTypes.Contains(item.GetType()) || item.GetAllChildren<LCLamp>().Any())
                    output.Add(item);
            }
            return output;
        }

        public override IEnumerable<LCSceneObject> GetSelectableSceneObjectsFromTree(IEnumerable<LCSceneObject> sceneObjects)
        {
            // Every scene object passes through unchanged.
            return sceneObjects;
        }
    }
}
