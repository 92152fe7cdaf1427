/*
 * Undoable command that takes scene objects out of their layers and can put them back. The
 * constructor asks the layer manager which layer holds each object and keeps that map, so Undo can
 * return each group of objects to the layer it came from. Execute hands the whole collection and
 * the transformation flag to the layer manager.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class RemoveSceneObjectsFromLayer : IAppCommand
    {
        private readonly IEnumerable<LCSceneObject> _objects;
        private readonly ILayerManager _layerManager;
        private readonly bool _isTransformationObjectRemovedFromLayer;
        private readonly Dictionary<Layer, LCSceneObject[]> _layerObjectsMap;

        public RemoveSceneObjectsFromLayer(IEnumerable<LCSceneObject> objects, ILayerManager layerManager, bool isTransformationObjectRemovedFromLayer)
        {
            // A null or empty collection is rejected with ArgumentNullException, so the command
            // always has at least one object.
            if (objects == null || !objects.Any())
            {
                throw new ArgumentNullException("RemoveSceneObjectsFromLayer. ObjectsToREmove is not correct");
            }

            _isTransformationObjectRemovedFromLayer = isTransformationObjectRemovedFromLayer;
            DisplayName = Resources.Cmd_RemoveObjectsFromLayer;

            _objects = objects;
            _layerManager = layerManager;
            // The map is taken here, not in Execute, so it records layer membership as it was when
            // the command was built.
            _layerObjectsMap = _layerManager.GetLayerObjectsMap(_objects);
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            _layerManager.RemoveSceneObjectsFromLayer(_objects, _isTransformationObjectRemovedFromLayer);
        }

        public void Undo()
        {
            // Each layer's saved objects are re-added to that same layer, one call per layer.
            foreach (var kvp in _layerObjectsMap)
            {
                _layerManager.AddSceneObjectsToLayer(kvp.Key, kvp.Value);
            }
        }
    }
}
