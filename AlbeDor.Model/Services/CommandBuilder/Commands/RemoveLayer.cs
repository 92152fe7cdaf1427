/*
 * Removes a non-default layer from the layer manager and the scene manager, and on Undo puts it
 * back with the scene objects it held. The active-layer flag and the instance list are captured
 * when the command is built, so Undo restores the state from that moment rather than from when
 * Execute ran.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class RemoveLayer : IAppCommand
{
    #region Fields & Properties & Constructors

    private readonly Layer _layer;
    private readonly Layer _defaultLayer;
    private readonly SceneManager _logicalTree;
    private readonly ILayerManager _layerManager;
    private readonly IEnumerable<LCSceneObject> _instances;

    private readonly bool _isActiveLayer;

    public RemoveLayer(SceneManager logicalTree, Layer layer, ILayerManager layerManager)
    {
        _layerManager = layerManager;

        _logicalTree = logicalTree;
        _layer = layer;
        DisplayName = string.Format(Resources.Cmd_RemoveLayer, layer.Name);

        // The default layer is the fallback active layer in Execute, so it cannot be the layer
        // removed; this check throws a plain Exception.
        _defaultLayer = _layerManager.GetDefaultLayer();
        if (_defaultLayer == _layer)
        {
            throw new Exception("AlbeDor.Model.Services.CommandBuilder.Commands.RemoveLayer: removing default layer");
        }

        _isActiveLayer = layer.IsActive;
        _instances = layer.Instances.ToList();
    }

    #endregion

    #region IAppCommand

    public bool CommandChangesProject => true;

    public string DisplayName { get; set; }

    public void Execute()
    {
        // The active layer is switched to the default layer before this layer is removed.
        if (_isActiveLayer)
        {
            _layerManager.ActiveLayer = _defaultLayer;
        }

        _layerManager.RemoveLayers(new Layer[] { _layer });
        _logicalTree.RemoveObjects(new Layer[] { _layer });
    }

    public void Undo()
    {
        // Undo runs in reverse: the layer re-enters both managers before its instances are
        // reattached and it is made active again.
        _logicalTree.AddObjects(new Layer[] { _layer });
        _layerManager.AddNewLayers(new Layer[] { _layer });
        _layerManager.AddSceneObjectsToLayer(_layer, _instances);

        if (_isActiveLayer)
        {
            _layerManager.ActiveLayer = _layer;
        }
    }

    #endregion Methods
}
