/*
 * Sets the IsFixed flag of several scene objects as one undoable step. The constructor copies the
 * requested flag for each object and saves each object's current IsFixed. Execute writes the first
 * map back to the objects and Undo writes the second.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using AlbeDor.Global;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    // Команда на замороживание и открытие объектов
    public class OpenCloseSceneObjects : IAppCommand
    {
        public string DisplayName { get; set; }

        // Команда изменяет проект
        public bool CommandChangesProject => true;

        private readonly Dictionary<LCSceneObject, bool> _newSceneObjectsToFixed;
        private readonly Dictionary<LCSceneObject, bool> _oldSceneObjectsToFixed;

        public OpenCloseSceneObjects(Dictionary<LCSceneObject, bool> sceneObjectsToFixed)
        {
            DisplayName = Resources.Cmd_ChangeObjectsFixed;
            // Both maps are built from the same keys at construction, so the undo state is the one
            // seen when the command is created, not when it first runs.
            _newSceneObjectsToFixed = sceneObjectsToFixed.ToDictionary(a => a.Key, a => a.Value);
            _oldSceneObjectsToFixed = sceneObjectsToFixed.ToDictionary(a => a.Key, a => a.Key.IsFixed);
        }

        public void Execute()
        {
            // Only IsFixed changes here; no scene manager is called and no engine update is made.
            _newSceneObjectsToFixed.ForEach(pair =>
            {
                pair.Key.IsFixed = pair.Value;
            });
        }

        public void Undo()
        {
            _oldSceneObjectsToFixed.ForEach(pair =>
            {
                pair.Key.IsFixed = pair.Value;
            });
        }
    }
}
