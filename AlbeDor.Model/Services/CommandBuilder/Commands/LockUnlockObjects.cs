/*
 * Locks or unlocks a set of layered objects as one undoable step. The constructor copies the
 * requested lock state for each object and records each object's current IsLocked as the undo
 * state, so it has to run before those states are applied. Execute and Undo run the same loop over
 * one of the two maps. Each pass sets IsLocked, gives every instance of a layer the inverse value,
 * and collects other scene objects for a single engine update at the end.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    // Команда на замороживание и открытие объектов.
    public class LockUnlockObjects : IAppCommand
    {
        /// <summary>
        /// The requested state per object, copied from the caller's dictionary, so later changes to
        /// that dictionary do not reach this command.
        /// </summary>
        private readonly Dictionary<LCLayeredObject, bool> _newSceneObjToLock;
        private readonly Dictionary<LCLayeredObject, bool> _oldSceneObjToLock;
        private readonly SceneManager _sceneManager;

        public string DisplayName { get; set; }

        //Команда изменяет проект
        public bool CommandChangesProject => true;

        public LockUnlockObjects(SceneManager sceneManager, Dictionary<LCLayeredObject, bool> sceneObjToLock)
        {
            DisplayName = Resources.Cmd_ChangeLockObjects;
            _sceneManager = sceneManager;
            _newSceneObjToLock = sceneObjToLock.ToDictionary(a => a.Key, a => a.Value);
            _oldSceneObjToLock = sceneObjToLock.ToDictionary(a => a.Key, a => a.Key.IsLocked);
        }

        public void Execute()
        {
            var listSceneObjToUpdate = new List<LCSceneObject>();

            foreach (var pair in _newSceneObjToLock)
            {
                var fixedValue = pair.Value;
                var obj = pair.Key;

                obj.IsLocked = fixedValue;

                if (obj is Layer layer)
                {
                    // Instances of a locked layer get IsLockFeatureEnabled false and those of an
                    // unlocked layer get true; the layer itself is not sent to the engine update.
                    layer.Instances.ForEach(x => x.IsLockFeatureEnabled = !layer.IsLocked);
                }
                else if (obj is LCSceneObject sceneObject)
                {
                    listSceneObjToUpdate.Add(sceneObject);
                }
            }

            // Called once after the loop, even when the list is empty. Objects that are neither a
            // Layer nor an LCSceneObject only have their IsLocked changed.
            _sceneManager.UpdateEngineInstances(listSceneObjToUpdate, false, false);
        }

        public void Undo()
        {
            var listSceneObjToUpdate = new List<LCSceneObject>();

            foreach (var pair in _oldSceneObjToLock)
            {
                var fixedValue = pair.Value;
                var obj = pair.Key;

                obj.IsLocked = fixedValue;

                if (obj is Layer layer)
                {
                    layer.Instances.ForEach(x => x.IsLockFeatureEnabled = !layer.IsLocked);
                }
                else if (obj is LCSceneObject sceneObject)
                {
                    listSceneObjToUpdate.Add(sceneObject);
                }
            }

            _sceneManager.UpdateEngineInstances(listSceneObjToUpdate, false, false);
        }
    }
}
