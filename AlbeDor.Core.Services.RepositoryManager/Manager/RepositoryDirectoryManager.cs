/*
 * Spreads repository items over XML files in DbDirectoryPath, keeping one XmlFileRepositoryManager
 * per file in a shared list. FillCache rebuilds that list from the .xml files on disk and loads
 * each one. Later calls either fan out to every file manager or, when a file name is given, only
 * to those whose DbFileName matches it without regard to case. Queries merge or search the
 * per-file caches in list order, and Save writes each file in turn. Changed is raised with true
 * after add, replace and fill, and with false after delete and clear; Save raises nothing.
 */
using System.IO;
using AlbeDor.Global;
using NLog;

namespace AlbeDor.Core.Services.RepositoryManager.Manager
{
    public class RepositoryDirectoryManager : IRepositoryDirectoryManager
    {
        /// <summary>
        /// Информирует всех подписчиков о том, что выполняемый процесс закончился
        /// </summary>
        public event Action<bool> Changed;
        /// <summary>
        /// Per-file managers in the order they were added; the lookups below return the first hit
        /// in this order.
        /// </summary>
        private readonly List<IRepositoryFileManager> _repositoryFileManagers = new();

        public string DbDirectoryPath { get; set; }

        public void AddObjectsToRepository(string dbFileName, params RepositoryItem[] objs)
        {
            IRepositoryFileManager[] repositoryFileManagers;

            if (string.IsNullOrEmpty(dbFileName))
            {
                // With no file name the objects go to every file, so the same instances end up in
                // each file's cache and in each saved file. With no files registered nothing is
                // stored, but Changed still fires.
                repositoryFileManagers = _repositoryFileManagers.ToArray();
            }
            else
            {
                repositoryFileManagers = _repositoryFileManagers.Where(x =>
                    x.DbFileName.Equals(dbFileName, StringComparison.InvariantCultureIgnoreCase)).ToArray();

                // When no file has that name yet, a new manager is created for DbDirectoryPath
                // joined with the name and registered, so later calls and Save include it; the
                // file itself appears only on Save. For example, directory Db and name Lamps.xml
                // give Db/Lamps.xml where the separator is /. DbDirectoryPath must be set, because
                // Path.Combine rejects null.
                if (repositoryFileManagers.Count() == 0)
                {
                    if (!String.IsNullOrEmpty(dbFileName))
                    {
                        var repositoryFileManager = new XmlFileRepositoryManager()
                        {
                            DbFilePath = Path.Combine(DbDirectoryPath, dbFileName)
                        };

                        _repositoryFileManagers.Add(repositoryFileManager);
                        repositoryFileManagers = new IRepositoryFileManager[] { repositoryFileManager };
                    }
                }
            }

            foreach (var repositoryFileManager in repositoryFileManagers)
            {
                repositoryFileManager.AddObjectsToRepository(objs);
            }
            Changed?.Invoke(true);
        }

        public void DeleteRepositoryItem(RepositoryItem repositoryItem, string dbFileName = null)
        {
            IRepositoryFileManager[] repositoryFileManagers;

            if (String.IsNullOrEmpty(dbFileName))
            {
                repositoryFileManagers = _repositoryFileManagers.ToArray();
            }
            else
            {
                // Unlike adding, a name that matches no file creates nothing here, and the call
                // only raises Changed.
                repositoryFileManagers = _repositoryFileManagers.Where(x =>
                    x.DbFileName.Equals(dbFileName, StringComparison.InvariantCultureIgnoreCase)).ToArray();
            }

            foreach (var repositoryFileManager in repositoryFileManagers)
            {
                repositoryFileManager.DeleteRepositoryItem(repositoryItem);
            }
            Changed?.Invoke(false);
        }

        public void ReplaceRepositoryItem(RepositoryItem currentRepositoryItem, RepositoryItem newRepositoryItem)
        {
            // Every file manager gets the pair and applies its own strictly-newer check, so every
            // file holding the old item swaps it.
            _repositoryFileManagers.ForEach(x =>
            {
                x.ReplaceRepositoryItem(currentRepositoryItem, newRepositoryItem);
            });
            Changed?.Invoke(true);
        }

        public void ClearCache()
        {
            // Only the per-file caches are emptied and the managers stay registered, so a later
            // Save would write every file empty.
            _repositoryFileManagers.ForEach(x => x.ClearCache());

            Changed?.Invoke(false);
        }

        public void FillCache()
        {
            // Dropping the old managers discards any unsaved items, including files created by
            // AddObjectsToRepository that were never saved.
            _repositoryFileManagers.Clear();

            // Only .xml files are picked up; files with other extensions in the directory are not
            // loaded.
            var filePaths = LCFileManager.GetFilesByExtensions(DbDirectoryPath, new[] { ".xml" });

            foreach (var filePath in filePaths)
            {
                var repositoryFileManager = new XmlFileRepositoryManager()
                {
                    DbFilePath = filePath
                };

                _repositoryFileManagers.Add(repositoryFileManager);
            }

            foreach (var fileManager in _repositoryFileManagers)
            {
                // A file that fails to load is logged as a warning and the rest still load. Its
                // manager stays in the list with whatever its FillCache put into the cache before
                // failing.
                try
                {
                    fileManager.FillCache();
                }
                catch (Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Warn(ex);
                }
            }

            Changed?.Invoke(true);
        }

        public void Save()
        {
            // Files are saved in list order; an exception stops the loop and leaves the remaining
            // files unsaved.
            _repositoryFileManagers.ForEach(x => x.Save());
        }

        public IRepositoryFileManager GetRepositoryFileManager(string dbFileName)
        {
            // Returns the first manager whose file name matches without regard to case, or null.
            return _repositoryFileManagers.FirstOrDefault(x => x.DbFileName.Equals(dbFileName, StringComparison.InvariantCultureIgnoreCase));
        }

        public IEnumerable<RepositoryItem> GetCache()
        {
            // Items stored in several files appear once per file in this result.
            var result = new List<RepositoryItem>();
            _repositoryFileManagers.ForEach(x => result.AddRange(x.GetCache()));
            return result;
        }

        public T GetRepositoryItem<T>(string name) where T : RepositoryItem
        {
            // The first file in list order that holds a match decides the result; null means no
            // file has it.
            foreach (var fileManager in _repositoryFileManagers)
            {
                var item = fileManager.GetRepositoryItem<T>(name);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        public RepositoryItem GetRepositoryItemByIdFromCache(Guid id)
        {
            foreach (var fileManager in _repositoryFileManagers)
            {
                var item = fileManager.GetRepositoryItemByIdFromCache(id);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        public IEnumerable<T> GetRepositoryItems<T>() where T : RepositoryItem
        {
            // Results are copied into a new list, so unlike the per-file lazy sequences this one
            // does not change when the caches do.
            var result = new List<T>();
            _repositoryFileManagers.ForEach(x => result.AddRange(x.GetRepositoryItems<T>()));
            return result;
        }
    }
}
