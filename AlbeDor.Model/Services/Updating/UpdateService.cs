namespace AlbeDor.Model.Services.Updating {
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Velopack;

    /// <summary>
    /// Wraps the Velopack UpdateManager; the UpdateInfo from the last check is what download,
    /// install and apply all act on.
    /// </summary>
    public class UpdateService : IUpdatingService {
        //url of the updates files
        private const string PathUpdatePattern = "https://updates.example/app";
        //velopack update manager
        private readonly UpdateManager _updateManager;
        //current update info
        private UpdateInfo _updateInfo;
        //updates are available?
        private bool _hasUpdates;
        /// <summary>
        /// Gets the flag if there are updates available.
        /// </summary>
        public bool HasUpdates {
            get { return _hasUpdates; }
            set {
                // Raise HasUpdatesChanged only on a real change, so listeners are not told again
                // when the value stays the same.
                if (value != _hasUpdates) {
                    _hasUpdates = value;
                    //invoke the event
                    HasUpdatesChanged?.Invoke(this, _hasUpdates);
                }
            }
        }
        /// <summary>
        /// Gets the available version.
        /// </summary>
        public string AvailableVersion {
            // Null until a check has found an update.
            get { return _updateInfo?.TargetFullRelease.Version.ToNormalizedString(); }
        }

        public event EventHandler<bool> HasUpdatesChanged;

        public UpdateService(string appName) {
            //create the url
            string sUrl = string.Format(PathUpdatePattern, appName);
            //and the update manager
            _updateManager = new UpdateManager(sUrl);
        }
        /// <summary>
        /// Update source taken from a local folder, the appName subfolder of localDirectory.
        /// </summary>
        public UpdateService(string appName, string localDirectory) {
            if (string.IsNullOrEmpty(localDirectory)) {
                throw new ArgumentNullException(nameof(localDirectory));
            }
            //create the url
            string sUrl = Path.Combine(localDirectory, appName);
            //and the update manager
            _updateManager = new UpdateManager(sUrl);
        }
        /// <summary>
        /// Checks for updates and returns true if updates are available.
        /// </summary>
        public async Task<bool> CheckForUpdates() {
            try {
                // Velopack returns null when no newer release exists; the result is kept for the
                // later download and apply steps.
                _updateInfo = await _updateManager.CheckForUpdatesAsync();
                HasUpdates = _updateInfo != null;
            }
            catch (Exception) {
                // Any failure while checking counts as "no updates", so callers never see the
                // exception.
                HasUpdates = false;
            }
            return HasUpdates;
        }

        /// <summary>
        /// Downloads the updates if there are any and returns true, otherwise returns false.
        /// </summary>
        public async Task<bool> DownloadUpdates(Action<int> progress = null, CancellationToken cancellationToken = default) {
            //do we have update?
            if (_updateInfo != null) {
                //update it
                await _updateManager.DownloadUpdatesAsync(_updateInfo, progress, cancellationToken);
                // Returns true once the download finishes; failures and cancellation come out as
                // exceptions, not false.
                return true;
            }
            // False when no check has found an update yet.
            return false;
        }

        /// <summary>
        /// Applies updates and restarts the app.
        /// </summary>
        public void InstallUpdates(string[] args) {
            // Nothing happens without a found update; with one, Velopack applies it and restarts
            // the process.
            if (_updateInfo != null) {
                _updateManager.ApplyUpdatesAndRestart(_updateInfo, args);
            }
        }

        /// <summary>
        /// Returns false when there is nothing to apply or the call throws; the error is only
        /// written to the console.
        /// </summary>
        public bool WaitExitThenApplyUpdates() {
            if (_updateInfo != null) {
                try {
                    _updateManager.WaitExitThenApplyUpdates(_updateInfo, silent: false, restart: true);
                    return true;
                }
                catch (Exception e) {
                    Console.WriteLine(e);
                }
            }
            return false;
        }
    }
}
