/*
 * Undoable command that changes a scene object's user scale and pushes the resulting transform
 * into the scene manager. Position and orientation are captured at construction and reused by both
 * Execute and Undo, so only the scale differs between the two directions. ChangeScale commands for
 * the same object can be merged: the merged command keeps this instance's old scale and adopts the
 * other command's new scale.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Numerics;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeScale : IAppCommand, IGroupable {
    readonly SceneManager _logicalTree;
	readonly LCSceneObject _sceneObject;
	readonly Vector3 _position, _oldScale;
    readonly Quaternion _orientation;
    
    Vector3 _newScale;
    
    public ChangeScale(SceneManager logicalTree, LCSceneObject sceneObject, Vector3 scale) {
        DisplayName = Resources.Cmd_TransformObjects;  
        _logicalTree = logicalTree; 
        _sceneObject = sceneObject;
        _position = sceneObject.Position;
        _orientation = sceneObject.Orientation;
        _oldScale = sceneObject.UserScale;
        _newScale = scale;
	}

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute( ) {
		_sceneObject.UserScale = _newScale;
        Transform();
    }

    public void Undo( ) {
		_sceneObject.UserScale = _oldScale;
        Transform();
 	}

    void Transform() {
        var transformsBySceneObject = new Dictionary<LCSceneObject, Transforms>();
        // Scale is read after UserScale has been assigned, so the transform carries whatever scale
        // the object reports for the value just set.
        var transforms = new Transforms(_position, _orientation, _sceneObject.Scale);
        transformsBySceneObject.Add(_sceneObject, transforms);
        _logicalTree.TransformObjects(transformsBySceneObject);
    }

    public bool CanGroupWithPrevious(IAppCommand command) {
        var scale = command as ChangeScale;
        // Grouping requires the very same scene object, compared with ==.
        return scale is not null && 
               _sceneObject == scale._sceneObject;
    }

    public void GroupWithPrevious(IAppCommand command) {
        if(command is ChangeScale scale) {
            _newScale = scale._newScale;
        }
    }
}
