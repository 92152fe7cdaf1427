/*
 * Adds a layer as an undoable command by registering it both in the scene tree and with the layer
 * manager; Undo removes it from both in the same order.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    /// <summary>
    /// Команадда добавляет слой
    /// </summary>
    public class AddLayer : IAppCommand
    {
        private readonly Layer _layer;
        private readonly SceneManager _logicalTree;
        private readonly ILayerManager _layerManager;

        public AddLayer(SceneManager logicalTree, Layer layer, ILayerManager layerManager)
        {
            // A null layer is rejected here, before layer.Name is read for the display name below.
            _layer = layer ?? throw new ArgumentNullException("AddLayer. Layer is null");
            _logicalTree = logicalTree;
            _layerManager = layerManager;

            DisplayName = string.Format(Resources.Cmd_AddLayer, layer.Name);
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            _logicalTree.AddObjects(_layer);
            _layerManager.AddNewLayers(_layer);
        }

        public void Undo()
        {
            _logicalTree.RemoveObjects(_layer);
            _layerManager.RemoveLayers(_layer);
        }
    }
}
