/*
 * Contract for a single repository file: FillCache loads an in-memory cache from DbFilePath, the
 * add, delete and replace calls edit that cache, the getters query it, and Save writes it back to
 * the same path.
 */
namespace AlbeDor.Core.Services.RepositoryManager.Manager
{
    public interface IRepositoryFileManager
    {
        string DbFileName { get; }
        string DbFilePath { get; set; }
        void AddObjectsToRepository(params RepositoryItem[] objs);
        void DeleteRepositoryItem(RepositoryItem repositoryItem);
        void ClearCache();
        void ReplaceRepositoryItem(RepositoryItem currentRepositoryItem, RepositoryItem newRepositoryItem);
        void FillCache();
        void Save();
        IEnumerable<RepositoryItem> GetCache();
        T GetRepositoryItem<T>(string name) where T : RepositoryItem;
        RepositoryItem GetRepositoryItemByIdFromCache(Guid Id);
        IEnumerable<T> GetRepositoryItems<T>() where T : RepositoryItem;
    }
}
