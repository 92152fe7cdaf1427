/*
 * Simulates updates with short fixed delays. The first check sets HasUpdates to true and raises
 * HasUpdatesChanged, downloading reports progress 0 to 99 over about five seconds, and installing
 * only clears the flag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;


namespace AlbeDor.Model.Services.Updating {
    public class FakeUpdatingService : IUpdatingService {
        private readonly string _application;
        private bool _hasUpdates = false;
        public event EventHandler<bool> HasUpdatesChanged;

        public FakeUpdatingService(string application) {
            _application = application;
        }

        public async Task<bool> CheckForUpdates() {
            await Task.Delay(50);
            if (_hasUpdates == false) {
                _hasUpdates = true;
                HasUpdatesChanged?.Invoke(this, _hasUpdates);
            }
            return _hasUpdates;
        }

        public async Task<bool> DownloadUpdates(Action<int> progress = null, CancellationToken cancellationToken = default) {
            for (int i = 0; i < 100; i++) {
                // Cancellation surfaces as an exception from Task.Delay rather than as a false
                // result.
                await Task.Delay(50, cancellationToken);
                progress?.Invoke(i);
            }
            return true;
        }

        public void InstallUpdates(string[] args) {
            // Clears the flag without raising HasUpdatesChanged, so the next check raises it
            // again.
            _hasUpdates = false;
        }

        public bool HasUpdates {
            get { return _hasUpdates; }
        }

        public string AvailableVersion {
            get {
                if (_hasUpdates == false)
                    return string.Empty;
                return "new version";
            }
        }
    }
}
