/*
 * Replaces one selected scene entity with a cartesian or radial cluster built around it. Execute
 * stores the entity in _sceneEntity and opens the add-cluster dialog. The dialog's callback then
 * reads that field to build the chosen cluster kind. Each build swaps the entity for the cluster
 * and its instances in the entity's layer, then selects the cluster, all inside one history
 * container so a single undo reverses it.
 */
using System;
using System.Linq;
using System.Numerics;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.Services;
using NLog;
using static AlbeDor.ViewModel.DialogWindows.AddClusterDialogVM;

namespace AlbeDor.ViewModel.Commands;

internal class CreateClusterCmd : CustomCommand
{
    private readonly SceneManager _sceneManager;
    private readonly IInteractionService _interactionService;
    private readonly ISelection _selection;
    private readonly RoomState _roomState;
    private readonly ILayerManager _layerManager;
    /// <summary>
    /// This field is set by Execute and read later by the dialog callback, so it must hold the
    /// entity before OnAddCluster runs.
    /// </summary>
    private LCSceneEntity _sceneEntity;

    public CreateClusterCmd(ILayerManager layerManager, SceneManager sceneManager, IInteractionService interactionService, ISelection selection, RoomState roomState)
    {
        _layerManager = layerManager;
        _sceneManager = sceneManager;
        _interactionService = interactionService;
        _selection = selection;
        _roomState = roomState;
        Predicate = _ => CanExecute();
    }

    public override void Execute(object parameter)
    {
        // The proposed name is only the dialog's default. The builders pass the dialog's name
        // through GetNewName again.
        var clusterName = _sceneManager.GetNewName("Cluster");

        _sceneEntity = _selection.TransformationObjects.FirstOrDefault() as LCSceneEntity;
        if (_sceneEntity == null) return;

        var dimensions = _sceneEntity.GetSize();
        // The entity's current size is passed in two of the dialog arguments. OnAddCluster
        // receives the dialog itself along with the name the user entered.
        _interactionService.ShowAddClusterDialog(clusterName, dimensions, dimensions, Vector3.One,
            false, true, true, CommonEntities.Enums.ManipulationTypes.None, (a) => OnAddCluster(a, a.Name), null);
    }

    private void OnAddCluster(AddClusterDialogVM clusterDialogVM, string name)
    {
        // The cartesian option wins if both are checked. If neither is checked, the dialog result
        // is ignored.
        if (clusterDialogVM.IsCartesianChecked)
        {
            CreateCartesianCluster(clusterDialogVM.CartesianCluster, name);
            return;
        }

        if (clusterDialogVM.IsRadialChecked)
        {
            CreateRadialCluster(clusterDialogVM.RadialCluster, name);
        }
    }

    private void CreateCartesianCluster(CartesianClusterParams cartesianClusterParams, string name)
    {
        // The cluster is built around the source entity with identity rotation and the step chosen
        // in the dialog.
        var cartesianCluster = new LCCartesianCluster(_sceneEntity, _sceneManager, Quaternion.Identity) { Step = cartesianClusterParams.Step };
        cartesianCluster.Name = _sceneManager.GetNewName(name);

        var layer = _layerManager.GetObjectLayer(_sceneEntity);

        HistoryCommandBuilder.Current.OpenContainer();
        // The transformation bracket is closed in finally, together with the history container, so
        // an exception cannot leave either one open.
        _sceneManager.StartTransformation();
        try
        {
            HistoryCommandBuilder.Current.SelectObjects(Array.Empty<LCSceneObject>(), false);
            // The grid is grown one axis at a time. For Dimension (3, 2, 4) the steps are (3, 1,
            // 1), then (3, 2, 1), then (3, 2, 4).
            var sizes = new[]
            {
                new Vector3(cartesianClusterParams.Dimension.X, 1, 1),
                new Vector3(cartesianClusterParams.Dimension.X, cartesianClusterParams.Dimension.Y, 1),
                cartesianClusterParams.Dimension
            };

            // The original entity is swapped for the cluster and its first instance before the
            // dimensions are applied.
            HistoryCommandBuilder.Current.ReplaceObjectsInLayer(layer, new[] { _sceneEntity }, new LCSceneObject[] { cartesianCluster, cartesianCluster.GetInstances().First() });
            foreach (var dimensionsTemp in sizes)
                cartesianCluster.SetDimensions(dimensionsTemp);

            HistoryCommandBuilder.Current.SelectObjects(new[] { cartesianCluster }, false);
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed. The finally block still closes the container,
            // so the partial steps stay recorded as one history entry.
            LogManager.GetCurrentClassLogger().Error(ex);
        }
        finally
        {
            HistoryCommandBuilder.Current.CloseContainer(Resources.CreateCartesianCluster);
            _sceneManager.EndTransformation();
        }
    }

    private void CreateRadialCluster(RadialClusterParams radialClusterParams, string name)
    {
        var radialCluster = new LCRadialCluster(_sceneManager);
        var globalTransforms = _sceneEntity.GetGlobalTransforms(null); ;
        // The entity keeps its global position, but the orientation is replaced by the one derived
        // from the chosen plane.
        globalTransforms.Orientation = radialClusterParams.GetQuaternionByPlane();
        radialCluster.Init(_sceneEntity, globalTransforms, radialClusterParams.SemiAxis1, radialClusterParams.SemiAxis2, radialClusterParams.Count);
        radialCluster.Name = _sceneManager.GetNewName(name);
        _sceneManager.RegisterObject(radialCluster);
        // Each instance is registered with the cluster's Id, which places it under the cluster in
        // the scene tree.
        radialCluster.GetInstances().ForEach(x => _sceneManager.RegisterObject(x, radialCluster.Id));

        var objectsForRemove = new System.Collections.Generic.List<LCSceneObject>() { radialCluster };
        objectsForRemove.AddRange(radialCluster.GetInstances());
        var layer = _layerManager.GetObjectLayer(_sceneEntity);
        HistoryCommandBuilder.Current.OpenContainer();
        HistoryCommandBuilder.Current.SelectObjects(Array.Empty<LCSceneObject>(), false);
        // The layer receives the cluster followed by all of its instances in place of the original
        // entity.
        HistoryCommandBuilder.Current.ReplaceObjectsInLayer(layer, new LCSceneEntity[] { _sceneEntity }, objectsForRemove);

        // The semi-axes are re-applied with their current values once the objects are in the
        // layer.
        radialCluster.SetSemiAxes(radialCluster.SemiAxis1, radialCluster.SemiAxis2);

        HistoryCommandBuilder.Current.SelectObjects(new[] { radialCluster }, false);
        HistoryCommandBuilder.Current.CloseContainer(Resources.CreateRadialCluster);
    }

    private bool CanExecute()
    {
        // Clustering is blocked while the pivot is selected.
        if (_roomState.IsPivotSelected)
            return false;
        if (_selection.TransformationObjects.Count > 1)
            return false;

        // An empty selection also ends here, because FirstOrDefault returns null.
        if (_selection.TransformationObjects.FirstOrDefault() is not LCSceneEntity lcSceneEntity)
            return false;

        // An entity that already belongs to a cluster cannot become the source of another one.
        return lcSceneEntity.Parent is not LCBaseCluster;
    }
}
