/*
 * Places a scene object on the active layer as an undoable command. The first Execute treats the
 * object as already in the scene tree and only adds it to the layer. Undo removes it from the tree
 * and the layer and clears the selection. Each later Execute, a redo, puts it back in the tree
 * before adding it to the layer.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class AddAttachedSceneObject : IAppCommand
    {
        private readonly SceneManager _logicalTree;
        private readonly LCSceneObject _object;
        private readonly ILayerManager _layerManager;
        private readonly ISelection _selection;
        /// <summary>
        /// Starts true and is set false by the first Execute, so only redo runs call AddObjects on
        /// the tree.
        /// </summary>
        private bool _isObjectAdded;

        public AddAttachedSceneObject(SceneManager tree, LCSceneObject obj, ILayerManager layerManager, ISelection selection)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("AddObjectsArgs. ObjectsToAdd is not correct");
            }

            DisplayName = string.Format(Resources.Cmd_AddObject, obj.Name);
            _layerManager = layerManager;
            _object = obj;
            _logicalTree = tree;
            _selection = selection;
            _isObjectAdded = true;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            if (!_isObjectAdded)
            {
                _logicalTree.AddObjects(_object);
            }
            _isObjectAdded = false;

                // The active layer is read at each run, so a redo places the object on whatever
                // layer is active then, which may differ from the first run.
                _layerManager.AddSceneObjectsToLayer(_layerManager.ActiveLayer, new[] { _object });
            
        }

        public void Undo()
        {
            _logicalTree.RemoveObjects(_object);
            _layerManager.RemoveSceneObjectsFromLayer(new[] { _object });
            _selection.Update(new List<LCObject>(), SelectionOption.New);
        }
    }
}
