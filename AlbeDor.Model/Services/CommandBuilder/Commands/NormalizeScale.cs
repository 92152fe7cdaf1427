/*
 * Folds an entity's user scale into its original scale and resets the user scale to one, as an
 * undoable step. Both values are saved at construction and put back by Undo.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using System.Numerics;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    // Команда об нормализации масштаба
    public class NormalizeScale : IAppCommand
    {
        public string DisplayName { get; set; }

        // Команда изменяет проект
        public bool CommandChangesProject => true;

        private readonly LCSceneEntity _sceneEntity;
        private readonly Vector3 _oldUserScale;
        private readonly Vector3 _oldOriginalScale;

        public NormalizeScale(LCSceneEntity sceneEntity)
        {
            _sceneEntity = sceneEntity;
            _oldOriginalScale = sceneEntity.OriginalScale;
            _oldUserScale = sceneEntity.UserScale;
        }

        public void Execute()
        {
            // Component-wise product: original (2, 2, 2) with user (1.5, 1, 0.5) becomes original
            // (3, 2, 1) with user (1, 1, 1), so the product of the two stays the same.
            _sceneEntity.OriginalScale = _oldOriginalScale * _oldUserScale;
            _sceneEntity.UserScale = Vector3.One;
        }

        public void Undo()
        {
            _sceneEntity.OriginalScale = _oldOriginalScale;
            _sceneEntity.UserScale = _oldUserScale;
        }
    }
}
