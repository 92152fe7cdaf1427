/*
 * Merges several layers into one new layer as an undoable step. The constructor creates, names and
 * registers the new layer at once and prepares an AddSceneObjectsToLayer command that moves the
 * instances of all given layers into it. Execute adds the new layer, moves the instances through
 * that inner command and then removes the source layers. Undo brings the source layers back,
 * reverses the move and removes the new layer.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    /// <summary>
    /// Объединение выделенных слоев
    /// </summary>
    public class MergeLayers : IAppCommand
    {
        private readonly ILayerManager _layerManager;
        private readonly SceneManager _logicalTree;
        private readonly List<Layer> _layers;
        private readonly AddSceneObjectsToLayer _addSceneObjectsToLayerCommand;
        private readonly Layer _newLayer;
        private readonly Layer _oldActiveLayer;

        public string DisplayName { get; set; }

        //Команда изменяет проект
        public bool CommandChangesProject => true;

        public MergeLayers(List<Layer> layers, ILayerManager layerManager, SceneManager logicalTree)
        {
            DisplayName = Resources.Cmd_MergeLayers;
            _layerManager = layerManager;
            _logicalTree = logicalTree;
            _layers = layers;
            // The new layer is created and registered with the scene manager in the constructor,
            // so repeated Execute and Undo calls reuse the same layer and name.
            _newLayer = new Layer();
            _newLayer.Name = _logicalTree.GetNewName("Layer", 0);
            _logicalTree.RegisterObject(_newLayer, 0);

            // The first source layer that is active and not the default one. It is null when there
            // is none, and then neither Execute nor Undo changes the active layer.
            _oldActiveLayer = layers.FirstOrDefault(l => !l.IsDefault && l.IsActive);

            // The instances of all source layers, in list order, are the ones moved into the new
            // layer.
            _addSceneObjectsToLayerCommand = new AddSceneObjectsToLayer(
                    _newLayer, layers.SelectMany(x => x.Instances), _layerManager, _logicalTree);
        }

        public void Execute()
        {
            // The new layer is added to the tree and the layer manager before the inner command
            // moves the instances, and the source layers are removed last.
            _logicalTree.AddObjects(_newLayer);

            if(_oldActiveLayer != null)
                _layerManager.ActiveLayer = _newLayer;

            _layerManager.AddNewLayers(_newLayer);
            _addSceneObjectsToLayerCommand.Execute();

            _layerManager.RemoveLayers(_layers.ToArray());
            _logicalTree.RemoveObjects(_layers.ToArray());
        }

        public void Undo()
        {
            // Mirrors Execute in reverse: the source layers return before the inner Undo moves the
            // instances back, and the new layer is removed last.
            _layerManager.AddNewLayers(_layers.ToArray());

            if(_oldActiveLayer != null)
                _layerManager.ActiveLayer = _oldActiveLayer;

            _logicalTree.AddObjects(_layers.ToArray());
            _addSceneObjectsToLayerCommand.Undo();
            _layerManager.RemoveLayers(_newLayer);
            _logicalTree.RemoveObjects(_newLayer);
        }
    }
}
