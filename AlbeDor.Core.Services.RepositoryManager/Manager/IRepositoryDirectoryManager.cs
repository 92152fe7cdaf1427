/*
 * Contract for a manager that spreads repository items over several database files in one
 * directory. An optional file name picks the target file, and in the shown implementation a null
 * or empty name means every file. GetRepositoryFileManager exposes the per-file manager for one
 * name, and Changed reports a finished operation with a flag.
 */
namespace AlbeDor.Core.Services.RepositoryManager.Manager
{
    public interface IRepositoryDirectoryManager
    {
        /// <summary>
        /// Информирует всех подписчиков о том, что выполняемый процесс закончился
        /// </summary>
        event Action<bool> Changed;
        string DbDirectoryPath { get; set; }
        void AddObjectsToRepository(string dbFileName, params RepositoryItem[] objs);
        void DeleteRepositoryItem(RepositoryItem repositoryItem, string dbFileName = null);
        void ClearCache();
        void ReplaceRepositoryItem(RepositoryItem currentRepositoryItem, RepositoryItem newRepositoryItem);
        void FillCache();
        void Save();
        IRepositoryFileManager GetRepositoryFileManager(string dbFileName);
        IEnumerable<RepositoryItem> GetCache();
        T GetRepositoryItem<T>(string name) where T : RepositoryItem;
        RepositoryItem GetRepositoryItemByIdFromCache(Guid Id);
        IEnumerable<T> GetRepositoryItems<T>() where T : RepositoryItem;
    }
}
