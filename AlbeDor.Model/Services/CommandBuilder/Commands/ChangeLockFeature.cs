/*
 * Undoable command that turns the lock feature on or off for a list of layered objects and then
 * pushes the scene objects among them to the engine. Turning the feature on also unlocks every
 * object that was locked, and those objects are remembered so Undo can lock them again.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeLockFeature : IAppCommand
{
    private readonly List<LCLayeredObject> _layeredObject;
    private readonly bool _newIsLockFeatureEnabled;
    /// <summary>
    /// Filled only by Execute; it holds the objects Execute unlocked, so Undo relocks exactly
    /// those.
    /// </summary>
    private readonly List<LCLayeredObject> _unlockedObjects;

    private readonly SceneManager _sceneManager;

    public ChangeLockFeature(SceneManager sceneManager, List<LCLayeredObject> layeredObject, bool isLockFeatureEnabled)
    {
        _sceneManager = sceneManager;
        _layeredObject = layeredObject;
        _newIsLockFeatureEnabled = isLockFeatureEnabled;
        _unlockedObjects = new List<LCLayeredObject>();
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        foreach (var lcLayeredObject in _layeredObject)
        {
            lcLayeredObject.IsLockFeatureEnabled = _newIsLockFeatureEnabled;
            // Objects are unlocked only when the feature is being turned on; turning it off leaves
            // IsLocked as it is.
            if (_newIsLockFeatureEnabled && lcLayeredObject.IsLocked)
            {
                lcLayeredObject.IsLocked = false;
                _unlockedObjects.Add(lcLayeredObject);
            }
        }
        // OfType keeps only LCSceneObject items, so other layered objects get the flag but no
        // engine update.
        _sceneManager.UpdateEngineInstances(_layeredObject.OfType<LCSceneObject>());
    }

    public void Undo()
    {
        // No previous flag is stored for each object: every object gets the opposite of the
        // applied value. For example, applying true means Undo writes false to all of them.
        _layeredObject.ForEach(x => x.IsLockFeatureEnabled = !_newIsLockFeatureEnabled);
        _unlockedObjects.ForEach(x => x.IsLocked = true);
        // Every scene object in the list is pushed to the engine on undo, as in Execute.
        _sceneManager.UpdateEngineInstances(_layeredObject.OfType<LCSceneObject>());
    }
}
