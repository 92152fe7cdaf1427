using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Core.Services.RepositoryManager.Manager;

namespace AlbeDor.Model.Services.Repository
{
    public interface IRepositoryItemLoader
    {
        /// <summary>
        /// Drops cached items, so later loads read them again.
        /// </summary>
        void ClearCache();

        /// <summary>
        /// Загрузка объекта исполюзуя как строку имя сцены из репозитария
        /// </summary>
        SaveLoadDto GetSceneEntityByName(string name, IRepositoryFileManager repositoryManager, string resourcesFolderPath);

        /// <summary>
        /// Загрузка объекта исполюзуя как параметр объектак репозитария
        /// </summary>
        SaveLoadDto GetSceneObject(RepositoryItem repositoryItem, string resourcesFolderPath);

        /// <summary>
        /// Applies repository item properties to an existing entity using a dto that is already
        /// loaded.
        /// </summary>
        void SetSceneObjectPropertiesFromRepository(LCSceneEntity sceneEntity, RepositoryItem repositoryItem, SaveLoadDto saveLoadDto);
    }
}
