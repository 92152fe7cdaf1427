/*
 * Duplicates the selected scene objects as one undoable step and then selects the copies. Execute
 * first narrows the selection to root objects. GetClone then builds, for each root, the layer it
 * sits on together with the new objects. Each of those objects is added to that layer through the
 * history builder. Entities and clusters are cloned differently: an entity is cloned together with
 * its children, while a cluster clone brings its instances along as separate layered objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using NLog;

namespace AlbeDor.ViewModel.Commands;

internal class CloneTransformationObjectsCmd : CustomCommand
{
    private readonly ISelection _selection;
    private readonly SceneManager _logicalTree;
    private readonly ILayerManager _layerManager;
    /// <summary>
    /// The suffix is appended to every clone's name, giving e.g. "Lamp - " followed by the
    /// localized clone word.
    /// </summary>
    private readonly string _postfix = " - " + Resources.CloneName;

    public CloneTransformationObjectsCmd(ISelection selection, SceneManager logicalTree, ILayerManager layerManager)
    {
        _selection = selection;
        _logicalTree = logicalTree;
        _layerManager = layerManager;
        // Enabled only when something is selected and every selected object is an LCSceneObject.
        Predicate = _ => _selection.Objects.Count > 0 && _selection.Objects.All(y => y is LCSceneObject);
    }

    public override void Execute(object parameter)
    {
        var allSelectedSceneObjects = _selection.Objects.OfType<LCSceneObject>().ToList();//список из выбранных lcSceneObjects
        var allChildrenSceneObjects = allSelectedSceneObjects.SelectMany(a => a.GetAllChildren<LCSceneObject>()).ToList();//список из всех lcSceneObjects находящихся в выбранных lcSceneObjects
        // Dropping descendants of other selected objects avoids double copies. If group G and its
        // child A are both selected, only G is cloned, and A is copied once inside G's clone.
        var rootSceneObjects = allSelectedSceneObjects.Except(allChildrenSceneObjects).ToList();//список из "корневых" lcSceneObjects (тех которые не являются дочерними относительно других)

        var lcObjects = new List<LCObject>();

        // The container groups every layer addition and the selection change, so a single undo
        // removes all the clones.
        HistoryCommandBuilder.Current.OpenContainer();
        foreach (var sceneObj in rootSceneObjects)
        {
            var layerAndClones = GetClone(sceneObj);

            HistoryCommandBuilder.Current.AddLayeredObjects(layerAndClones.Key, layerAndClones.Value);
            lcObjects.AddRange(layerAndClones.Value);
        }

        // The clones replace the current selection. The whole list is passed at once, including
        // cluster instances.
        HistoryCommandBuilder.Current.SelectObjects(lcObjects, false);
        HistoryCommandBuilder.Current.CloseContainer();
    }

    KeyValuePair<Layer, IEnumerable<LCLayeredObject>> GetClone(LCSceneObject so)
    {
        var layer = _layerManager.GetObjectLayer(so);

        // Anything that is not an LCSceneEntity is treated as a cluster in the branch below. The
        // cast there throws for any other LCSceneObject.
        if(so is LCSceneEntity sceneEntity)
        {
            var clone = sceneEntity.Clone(null, true);
            // The two feature flags are copied explicitly instead of relying on Clone.
            clone.IsLockFeatureEnabled = sceneEntity.IsLockFeatureEnabled;
            clone.IsVisibleFeatureEnabled = sceneEntity.IsVisibleFeatureEnabled;
            // Every object under the clone is unlocked, so a copy of locked content can be edited
            // right away.
            clone.GetAllChildren<LCSceneObject>().ForEach(x =>
            {
                x.IsLocked = false;
            });
            clone.Name = clone.Name + _postfix;
            // The entity clone is registered in the scene tree before its pivot is positioned.
            _logicalTree.RegisterObject(clone);

            var globalTransforms = sceneEntity.GetPivotGlobalTransforms();
            // The pivot gets the source's global position and orientation, so the copy appears
            // exactly on top of the original.
            clone.PivotPoint.Position = globalTransforms.Position;
            clone.PivotPoint.Orientation = globalTransforms.Orientation;

            return new KeyValuePair<Layer, IEnumerable<LCLayeredObject>>(layer, new[] { clone });
        }

        var clusterClone = ((LCBaseCluster)so).Clone(null, true) as LCBaseCluster;
        clusterClone.IsLockFeatureEnabled = so.IsLockFeatureEnabled;
        clusterClone.IsVisibleFeatureEnabled = so.IsVisibleFeatureEnabled;
        clusterClone.Name = so.Name + _postfix;
        // The cluster comes first, followed by its instances, and all of them go to the source
        // cluster's layer.
        var lcLayeredObjects = new List<LCLayeredObject>() { clusterClone };
        var lcLayeredObjects_instances = clusterClone.GetInstances();
        lcLayeredObjects.AddRange(lcLayeredObjects_instances);

        return new KeyValuePair<Layer, IEnumerable<LCLayeredObject>>(layer, lcLayeredObjects);
    }
}
