/*
 * Process-wide singleton that holds the application info, repository managers and item loader. It
 * relays UI requests (wait state, wait cursor, status text, start and save project) as events for
 * other layers to handle. Init stores the loader, makes sure the default resource folders exist,
 * then builds and fills the application and user repository managers. These members stay null
 * until Init has run.
 */
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.Global;
using AlbeDor.Model.Services.Repository;
using System;
using System.IO;
using System.Windows.Input;

namespace AlbeDor.Model
{
    public sealed class LCApplication
    {
        private static readonly object Lock = new();
        /// <summary>
        /// volatile, so a thread that sees a non-null reference outside the lock also sees a fully
        /// constructed instance.
        /// </summary>
        private static volatile LCApplication? _instance;
        public ApplicationInfo ApplicationInfo { get; }

        public const string UpdateUrl = "http://cdn.product.example/version.txt";
        public const string ChangeLogRuUrl = "http://cdn.product.example/changelog_ru.txt";
        public const string ChangeLogEnUrl = "http://cdn.product.example/changelog_en.txt";

        public event EventHandler<EventArgs> DoStartProject;
        public event EventHandler<EventArgs> DoSaveProject;

        public event Action<bool, string> ReportApplicationIsWaiting;

        public event Action<bool> ShowWaitCursor;

        public event Action<string> WriteStatusMessage;

        public event EventHandler RequerySuggested
        {
            // Forwards subscriptions to WPF's CommandManager, which keeps only weak references to
            // handlers, so subscribers must hold their own reference to the delegate.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        private LCApplication()
        {
            ApplicationInfo = new ApplicationInfo();
        }

        public IRepositoryDirectoryManager? AppRepositoryManager { get; private set; }

        public IRepositoryDirectoryManager? UserRepositoryManager { get; private set; }

        public IRepositoryItemLoader? RepositoryItemLoader { get; private set; }

        public static LCApplication Instance
        {
            get
            {
                // Skips locking once the instance exists. The lock plus ??= ensures only one
                // instance is made when several threads race on first access.
                if (_instance != null)
                    return _instance;

                lock (Lock)
                {
                    _instance ??= new LCApplication();
                }

                return _instance;
            }
        }

        public void Init(IRepositoryItemLoader repositoryItemLoader)
        {
            RepositoryItemLoader = repositoryItemLoader;
            CheckDefaultFolders();
            InitRepositoryManager();
        }

        private void InitRepositoryManager()
        {
            AppRepositoryManager = new RepositoryDirectoryManager { DbDirectoryPath = LCFileManager.AppRepositoryFolderPath };
            // FillCache runs synchronously for both folders, so Init returns only after both
            // caches are filled.
            AppRepositoryManager.FillCache();

            UserRepositoryManager = new RepositoryDirectoryManager { DbDirectoryPath = LCFileManager.UserRepositoryFolderPath };
            UserRepositoryManager.FillCache();
        }

        public void RaiseApplicationIsWaiting(bool isWaiting, string message)
        {
            this.ReportApplicationIsWaiting?.Invoke(isWaiting, message);
        }

        public void RaiseShowWaitCursor(bool show)
        {
            this.ShowWaitCursor?.Invoke(show);
        }

        public void RaiseWriteStatusMessage(string message)
        {
            this.WriteStatusMessage?.Invoke(message);
        }

        public void StartProject(string? filename = null)
        {
            // The file name, or null, is passed as the event sender, so handlers read it from the
            // sender argument rather than from the event args.
            DoStartProject?.Invoke(filename, EventArgs.Empty);
        }

        public void SaveProject()
        {
            DoSaveProject?.Invoke(this, EventArgs.Empty);
        }

        public static void InvalidateRequerySuggested()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        private static void CheckDefaultFolders()
        {
            LCFileManager.CreateIfNotExist(LCFileManager.DefaultImagesResourcesFolderPath, FileAttributes.Directory);
            LCFileManager.CreateIfNotExist(LCFileManager.DefaultVideosResourcesFolderPath, FileAttributes.Directory);
            LCFileManager.CreateIfNotExist(LCFileManager.DefaultModelsResourcesFolderPath, FileAttributes.Directory);
        }

        public string GetInfoAsString()
        {
            // Produces the version, OS text and a resolution such as 1920x1080, separated by
            // semicolons.
            return $"{ApplicationInfo.ApplicationVersion};{ApplicationInfo.OSVersion};{ApplicationInfo.Resolution}";
        }
    }
}
