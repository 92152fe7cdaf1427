/*
 * Swaps one set of scene objects for another inside a single layer as one undoable step. The
 * constructor snapshots both sets and the parent of each object to remove. Execute takes the
 * removed objects out of the scene tree and the layer manager, clears their parents, and then adds
 * the new objects to the tree and the layer. Undo works in the opposite order and restores parents
 * before reinserting. Grouping merges two commands on the same layer into one net change.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
	public class ReplaceObjectsInLayer : IAppCommand, IGroupable
	{
		private readonly SceneManager _logicalTree;
		private readonly ILayerManager _layerManager;

		private LCSceneObject[] ObjectsAdd;
		private LCSceneObject[] ObjectsRemove;

		private readonly Layer _layer;

		/// <summary>
		/// Each object to remove mapped to its parent at construction time, because Execute sets
		/// Parent to null and Undo must put it back.
		/// </summary>
		private Dictionary<LCSceneObject, LCSceneObject> _objectsAndParents;

		public ReplaceObjectsInLayer(SceneManager logicalTree, ILayerManager layerManager, Layer layer, IEnumerable<LCSceneObject> objectsToRemove, IEnumerable<LCSceneObject> objectsToAdd)
		{
			this._logicalTree = logicalTree;
			this._layerManager = layerManager;
			this._layer = layer;
			// A null argument is treated as an empty set, so the arrays below are never null.
			this.ObjectsAdd = objectsToAdd == null ? Array.Empty<LCSceneObject>() : objectsToAdd.ToArray();
			this.ObjectsRemove = objectsToRemove == null ? Array.Empty<LCSceneObject>() : objectsToRemove.ToArray();
			// If both sets are empty there is nothing to do, so construction throws
			// ArgumentNullException.
			if (this.ObjectsRemove.Length == 0 && this.ObjectsAdd.Length == 0)
				throw new ArgumentNullException("ReplaceObjectsInLayer. ObjectsToRemove and ObjectsToAdd is not correct");	
			// The display name comes from the first object only when exactly one of the two sets
			// is non-empty; when both are non-empty a generic add/remove label is used.
			if (this.ObjectsAdd.Length != 0 && this.ObjectsRemove.Length != 0)
				this.DisplayName = Resources.Cmd_AddRemoveObjects;
			else if (this.ObjectsRemove.Length != 0)
				this.DisplayName = string.Format(Resources.Cmd_RemoveObject, ObjectsRemove[0].Name);
			else
				this.DisplayName = string.Format(Resources.Cmd_AddObject, ObjectsAdd[0].Name);
			_objectsAndParents = ObjectsRemove.ToDictionary(x => x, x => x.Parent);
		}

		public bool CommandChangesProject => true;

		public string DisplayName { get; set; }

		public void Execute()
		{
			if(ObjectsRemove.Length != 0)
			{
				_logicalTree.RemoveObjects(ObjectsRemove);
				_layerManager.RemoveSceneObjectsFromLayer(ObjectsRemove, true);
				// Parents are cleared only after the objects have left the tree and the layer.
				_objectsAndParents.Keys.ForEach(x => x.Parent = null);
			}
			if(ObjectsAdd.Length != 0)
			{
				_logicalTree.AddObjects(ObjectsAdd);
				_layerManager.AddSceneObjectsToLayer(_layer, ObjectsAdd);
			}
		}

		public void Undo()
		{
			if(ObjectsAdd.Length != 0)
			{
				_logicalTree.RemoveObjects(ObjectsAdd);
				_layerManager.RemoveSceneObjectsFromLayer(ObjectsAdd, true);
			}
			if(ObjectsRemove.Length != 0)
			{
				// Parents are restored before the objects go back into the layer and the tree,
				// which is the reverse of Execute.
				_objectsAndParents.ForEach(x => x.Key.Parent = x.Value);
				_layerManager.AddSceneObjectsToLayer(_layer, ObjectsRemove);
				_logicalTree.AddObjects(ObjectsRemove);
			}
		}

		public bool CanGroupWithPrevious(IAppCommand command)
		{
			// Only commands that target the same Layer instance can merge.
			return command is ReplaceObjectsInLayer otherCommand && otherCommand._layer == _layer;
		}

		public void GroupWithPrevious(IAppCommand command)
		{
			var otherCommand = command as ReplaceObjectsInLayer;
			var addResult = ObjectsAdd.Union(otherCommand.ObjectsAdd).ToList();
			var removeResult = ObjectsRemove.Union(otherCommand.ObjectsRemove).ToList();
			// An object that is both added and removed across the two commands cancels out. For
			// example, add {A,B} with remove {B,C} becomes add {A} with remove {C}.
			var union = removeResult.Intersect(addResult);
			ObjectsAdd = addResult.Except(union).ToArray();
			ObjectsRemove = removeResult.Except(union).ToArray();
			var unionParents = _objectsAndParents.Union(otherCommand._objectsAndParents);
			_objectsAndParents = unionParents.ToDictionary(x => x.Key, x => x.Value);
		}
	}
}
