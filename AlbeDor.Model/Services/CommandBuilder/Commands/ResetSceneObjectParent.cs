/*
 * Detaches a set of scene objects from their parents as one undoable step. The constructor records
 * each object's current parent, Execute sets every Parent to null, and Undo writes the recorded
 * parents back. Any two commands of this type can merge.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
	public class ResetSceneObjectParent : IAppCommand, IGroupable
	{
		private Dictionary<LCSceneObject, LCSceneObject> _objectsAndParents;

		public ResetSceneObjectParent(LCSceneObject[] objects)
		{
			// Null or empty input throws, so the map always holds at least one object and First()
			// always has a name to show.
			if (objects == null || !objects.Any())
				throw new ArgumentNullException("RemoveObjectsCommand. ObjectsToRemove is not correct");			
			this.DisplayName = string.Format(Resources.Cmd_RemoveObject, objects.First().Name);
			// ToDictionary throws if the same object appears twice in the array.
			_objectsAndParents = objects.ToDictionary(x => x, x => x.Parent);
		}

		public bool CommandChangesProject => true;

		public string DisplayName { get; set; }

		public void Execute()
		{
			_objectsAndParents.Keys.ForEach(x => x.Parent = null);
		}
		
		public void Undo()
		{

			_objectsAndParents.ForEach(x => x.Key.Parent = x.Value);
		}

		public bool CanGroupWithPrevious(IAppCommand command)
		{
			// Merging is allowed between any two commands of this type, whatever objects they
			// hold.
			return command is ResetSceneObjectParent;
		}

		public void GroupWithPrevious(IAppCommand command)
		{
			var otherCommand = command as ResetSceneObjectParent;
			// Merging combines both parent maps; an object present in both keeps the parent
			// captured by the earlier command.
			var unionParents = _objectsAndParents.Concat(otherCommand._objectsAndParents.Where(x => !_objectsAndParents.ContainsKey(x.Key)));
			_objectsAndParents = unionParents.ToDictionary(x => x.Key, x => x.Value);
		}
	}
}
