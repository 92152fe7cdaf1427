/*
 * Undoable command that applies a visibility map, one value per object, and on undo restores the
 * visibility each object had at construction. After the flags are written, a shared step sorts
 * scene objects into show and hide calls on the scene manager. It also copies each layer's
 * visibility onto that layer's instances and recalculates the engine bounds once.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeObjectsVisibility : IAppCommand
{
    private readonly Dictionary<LCLayeredObject, bool> _newSceneObjectToVisible;
    private readonly Dictionary<LCLayeredObject, bool> _oldSceneObjectToVisible;
    private readonly SceneManager _logicalTree;

    public ChangeObjectsVisibility(SceneManager logicalTree, Dictionary<LCLayeredObject, bool> sceneObjectToVisible)
    {
        _logicalTree = logicalTree;
        DisplayName = Resources.Cmd_ChangeObjectsVisibility;
        // Both maps are copies, so later edits to the caller's dictionary do not change what
        // Execute or Undo apply. The old map records each key's IsVisible as it stands at
        // construction.
        _newSceneObjectToVisible = sceneObjectToVisible.ToDictionary(a => a.Key, a => a.Value);
        _oldSceneObjectToVisible = sceneObjectToVisible.ToDictionary(a => a.Key, a => a.Key.IsVisible);
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _newSceneObjectToVisible.ForEach(pair => { pair.Key.IsVisible = pair.Value; });
        // IsVisible must be written before ChangeVisibility runs, because that step reads each
        // object's current IsVisible and not the map values.
        ChangeVisibility(_newSceneObjectToVisible);
    }

    public void Undo()
    {
        _oldSceneObjectToVisible.ForEach(pair => { pair.Key.IsVisible = pair.Value; });
        ChangeVisibility(_oldSceneObjectToVisible);
    }

    private void ChangeVisibility(Dictionary<LCLayeredObject, bool> sceneObjectToVisible)
    {
        var toShow = new List<LCSceneObject>();
        var toHide = new List<LCSceneObject>();

        foreach (var key in sceneObjectToVisible.Keys)
        {
            // The scene-object test runs first. Keys that are neither a scene object nor a Layer
            // only get their IsVisible set.
            if (key is LCSceneObject so)
            {
                if (so.IsVisible)
                    toShow.Add(so);
                else
                    toHide.Add(so);
            }
            else if (key is Layer layer)
            {
                // Every instance follows its layer: hiding a layer sets IsVisibleFeatureEnabled to
                // false on all of that layer's instances.
                layer.Instances.ForEach(x => x.IsVisibleFeatureEnabled = layer.IsVisible);
            }
        }

        _logicalTree.ShowObjects(toShow);
        _logicalTree.HideObjects(toHide);
        // Bounds are recalculated once, after both the show and the hide calls.
        _logicalTree.Engine.RecalculateBounds();
    }
}
