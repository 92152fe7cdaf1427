/*
 * Undoable command that moves scene objects under one new parent and, on undo, returns each child
 * to the parent it had at construction.
 */
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeSceneObjectParent: IAppCommand {
	readonly List<LCSceneObject> _children;
	readonly LCSceneObject _newParent;
	readonly Dictionary<LCSceneObject, LCSceneObject> _childParentMap;

	public ChangeSceneObjectParent(LCSceneObject parent, List<LCSceneObject> children) {
		_newParent = parent;
		_children = children;
		_childParentMap = new Dictionary<LCSceneObject, LCSceneObject>();
		// A per-child map lets children taken from different parents each return to their own
		// parent; a child listed twice makes ToDictionary throw.
		_childParentMap = children.ToDictionary( x => x,x=> x.Parent );
	}

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute( ) {
		foreach( var child in _children ) {
			child.Parent = _newParent;
		}
    }

    public void Undo( ) {
		foreach(var child in _childParentMap) {
			child.Key.Parent = child.Value;
		}
	}
}
