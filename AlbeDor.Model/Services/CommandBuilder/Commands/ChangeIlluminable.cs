/*
 * Undoable command that sets the illuminable flag on a scene entity and on every scene entity
 * returned by its GetAllLCObjects call. Each entity's own earlier flag is stored, so Undo can
 * restore mixed values instead of one shared value. After either step, the scene manager is asked
 * to update the engine instances for the root entity.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{

    public class ChangeIlluminable : IAppCommand
    {
        private readonly LCSceneEntity _sceneEntity;
        private readonly bool _newIlluminable;
        private readonly List<(LCSceneEntity Entity, bool Illuminable)> _oldValues;
        private readonly SceneManager _logicalTree;

        public ChangeIlluminable(LCSceneEntity sceneEntity, bool newIlluminable,  SceneManager logicalTree)
        {
            DisplayName = string.Format(UI.Strings.Resources.Cmd_ChangeIlluminable, sceneEntity.Name);
            _logicalTree = logicalTree;
            _sceneEntity = sceneEntity;
            _newIlluminable = newIlluminable;
            // The snapshot is taken in the constructor, so Undo restores the flags as they were
            // when the command was built.
            _oldValues = sceneEntity.GetAllLCObjects<LCSceneEntity>().Select(x => (x, x.Illuminable)).ToList();
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            SetValue(_newIlluminable);
        }

        public void Undo()
        {
            foreach (var (entity, illuminable) in _oldValues)
                entity.Illuminable = illuminable;
            // The engine update runs after every flag has been written back, so it sees the
            // complete restored state.
            _logicalTree.UpdateEngineInstances([_sceneEntity], false, false);
        }

        private void SetValue(bool value)
        {
            _sceneEntity.GetAllLCObjects<LCSceneEntity>().ForEach(x => x.Illuminable = value);
            _logicalTree.UpdateEngineInstances([_sceneEntity], false, false);
        }
    }
}
