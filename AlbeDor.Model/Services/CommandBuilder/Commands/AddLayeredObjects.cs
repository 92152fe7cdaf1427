/*
 * Adds layered objects to the scene tree and puts the scene objects among them on a given layer,
 * as an undoable command. Execute adds them to the tree, then to the layer; Undo removes them from
 * the tree and then from their layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;


namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class AddLayeredObjects : IAppCommand
    {
        private readonly SceneManager _logicalTree;
        private readonly IEnumerable<LCObject> _objects;
        private readonly IProjectManager _projectManager;
        private readonly ILayerManager _layerManager;
        private readonly Layer _layer;
        public AddLayeredObjects(Layer layer, IEnumerable<LCObject> objects, SceneManager tree, ILayerManager layerManager)
        {
            // Rejects a null or empty sequence, or one holding any object that is not an
            // LCLayeredObject; after this check the display name can safely use the first object's
            // name.
            if (objects == null || !objects.Any() || !objects.All(a => a is LCLayeredObject))
            {
                throw new ArgumentNullException("AddObjectsArgs. ObjectsToAdd is not correct");
            }

            DisplayName = string.Format(Resources.Cmd_AddObject, objects.First().Name);
            _layer = layer;
            _layerManager = layerManager;
            // The sequence is kept as given, not copied, and is enumerated again by every Execute
            // and Undo.
            _objects = objects;
            _logicalTree = tree;
            
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            _logicalTree.AddObjects(_objects.ToArray());
            // Only LCSceneObject items reach the layer; other layered objects go into the tree
            // alone.
            _layerManager.AddSceneObjectsToLayer(_layer, _objects.OfType<LCSceneObject>());
        }

        public void Undo()
        {
            _logicalTree.RemoveObjects(_objects.ToArray());
            _layerManager.RemoveSceneObjectsFromLayer(_objects.OfType<LCSceneObject>());
        }
    }
}
