/*
 * Drives the update dialog. The constructor reads the update state from LCApplication's
 * ApplicationInfo, decides whether a download is offered and fetches the changelog. The Download
 * command starts a BackgroundWorker whose DoWork streams each URL into the temp folder through
 * HttpGetForLargeFile, updating the bound progress properties as it goes. Cancel triggers the
 * current CancellationTokenSource, and HTTP exceptions cancel it too. After each file DoWork
 * checks that token: if it was cancelled it raises DownloadCancelled, which resets the UI and
 * deletes temp files; otherwise, once all files are done, it raises DownloadCompleted, which
 * records the installer to run after the app closes.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model;
using AlbeDor.Model.Settings;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class UpdateWindowViewModel : BaseDialogViewModel
    {
        private readonly ApplicationSettings _applicationSettings;
        private readonly BackgroundWorker _worker = new BackgroundWorker();
        private int _currentProgress;
        private int _totalProgress;
        private ICommand _download;
        private ICommand _cancel;
        /// <summary>
        /// Set only when an update is available, and then to the single download URL from
        /// ApplicationInfo.
        /// </summary>
        private List<string> _urls;
        private string _currentProgressTxt;
        private string _downloadInfo;
        private string _totalProgressTxt;
        private string _changelog;
        private string _version;
        private string _newversion;
        private bool _isdownloading;
        private bool _isidle;

        public UpdateWindowViewModel(ISettingsService settingsService)
        {
            _applicationSettings = settingsService.GetSettings(SettingsType.Application) as ApplicationSettings;
            _worker.DoWork += DoWork;
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;

            CurrentProgress = 0;
            TotalProgress = 0;
            CurrentProgressTxt = Resources.InstallStartDownloadingProgress ?? "";
            TotalProgressTxt = Resources.InstallStartTotalProgress ?? "";
            _isdownloading = false;
            // Idle starts false and becomes true only in the update-available branch below, which
            // is what offers the download.
            _isidle = false;

            _newversion = "";
            var version = LCApplication.Instance.ApplicationInfo.VersionForDisplay;
            // There are three outcomes. With no actual version known, the server-error text is
            // shown. If an update is available, the dialog goes idle with the new version, URL and
            // changelog. Otherwise the up-to-date text is shown.
            if (!string.IsNullOrEmpty(LCApplication.Instance.ApplicationInfo.ActualVersion))
            {
                if(LCApplication.Instance.ApplicationInfo.UpdateAvailable)
                {
                    _isidle = true;
                    _newversion = Resources.ActualVersion + " : " + LCApplication.Instance.ApplicationInfo.ActualVersion;
                    _urls = new List<string> { LCApplication.Instance.ApplicationInfo.DownloadFileUrl };
                    // The changelog request runs synchronously, so building the view model waits
                    // for it.
                    _changelog = GetChangeLog();
                }
                else
                {
                    _newversion = "";
                    _changelog = Resources.InstallActual;
                }
            }
            else
            {
                _newversion = "";
                _changelog = Resources.InstallServerError;
            }
            _version = Resources.VersionLabel + " " + version;
            DownloadCompleted += OnDownloadCompleted;
            DownloadCancelled += OnDownloadCancelled;
        }

        /// <summary>
        /// Uses the system default proxy with the current user's network credentials. It picks the
        /// English changelog when the selected locale is "en" and the other one for any other
        /// locale. Any failure yields an empty string.
        /// </summary>
        private string GetChangeLog()
        {
            var changelog = "";

            IWebProxy proxy = WebRequest.DefaultWebProxy;
            proxy.Credentials = CredentialCache.DefaultNetworkCredentials;

            string changelogUrl = (string)_applicationSettings.SelectedLocale == "en" ? "http://cdn.examplecorp.example/changelog_en.txt" : "http://cdn.examplecorp.example/changelog_ru.txt";
            WebRequest request = WebRequest.Create(changelogUrl);
            request.Proxy = proxy;

            try
            {
                using (var response = request.GetResponse())
                {
                    using (var sm = response.GetResponseStream())
                    {
                        if (sm != null)
                        {
                            using (var stream = new StreamReader(sm))
                            {
                                changelog = stream.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                changelog = "";
            }
            return changelog;
        }

        /// <summary>
        /// Acts only if the temp file for the first URL exists. It stores that path as the one to
        /// run after close and sets DialogResult to true.
        /// </summary>
        private void OnDownloadCompleted(object sender, EventArgs e)
        {
            var filePath = GetTempFileNameByUrl(_urls[0]);
            if (!File.Exists(filePath))
                return;

            LCApplication.Instance.ApplicationInfo.RunAfterClosePath = filePath;
            DialogResult = true;
        }
        /// <summary>
        /// Resets both progress bars to zero and shows the cancelled text. DownloadInfo is cleared
        /// unless it holds the error message, so a failure stays visible. The dialog is returned to
        /// idle, the downloaded temp files are deleted and the run-after-close path is cleared.
        /// </summary>
        private void OnDownloadCancelled(object sender, EventArgs e)
        {
            CurrentProgress = 0;
            TotalProgress = 0;
            TotalProgressTxt = Resources.InstallCancelled ?? "";
            CurrentProgressTxt = Resources.InstallCancelled ?? "";
            if (!DownloadInfo.Equals(Resources.InstallError ?? ""))
                DownloadInfo = "";
            IsDownloading = false;
            IsIdle = true;
            CleanTempFiles();
            LCApplication.Instance.ApplicationInfo.RunAfterClosePath = "";
        }
        /// <summary>
        /// Creates or truncates the target file, then sends a GET that completes once the headers
        /// arrive, so the body is streamed rather than held in memory.
        /// </summary>
        private async Task HttpGetForLargeFile(string path, string filename, CancellationTokenSource token)
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            proxy.Credentials = CredentialCache.DefaultNetworkCredentials;

            var handler = new HttpClientHandler
            {
                Proxy = proxy,
                UseProxy = true
            };

            using (var writer = new FileStream(filename, FileMode.Create))
            using (var client = new HttpClient(handler))
            {
                try
                {
                    using (var response = await client.GetAsync(path, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            DownloadInfo = path + " : " + response.ReasonPhrase;
                            writer.Close();
                            File.Delete(filename);
                            IsDownloading = false;
                            IsIdle = true;
                        }
                        else
                        {
                            // Without a Content-Length header the total is -1 and no per-file
                            // progress is reported.
                            var total = response.Content.Headers.ContentLength ?? -1L;
                            var start = DateTime.Now;
                            var canReportProgress = total != -1L;

                            using (var stream = await response.Content.ReadAsStreamAsync())
                            {
                                var totalRead = 0L;
                                var buffer = new byte[4096];
                                var moreToRead = true;

                                do
                                {
                                    // Checking the flag before each read lets Cancel end the loop
                                    // between chunks. The token is also passed to ReadAsync, which
                                    // can throw when cancelled mid-read, and that lands in the
                                    // catch below.
                                    if (token.IsCancellationRequested)
                                    {
                                        break;
                                    }
                                    var read = await stream.ReadAsync(buffer, 0, buffer.Length, token.Token);

                                    if (read == 0)
                                    {
                                        moreToRead = false;
                                    }
                                    else
                                    {
                                        var data = new byte[read];
                                        buffer.ToList().CopyTo(0, data, 0, read);

                                        writer.Write(data, 0, read);
                                        totalRead += read;

                                        if (canReportProgress)
                                        {
                                            var timeSpent = DateTime.Now - start;
                                            // Bytes per whole elapsed second, plus one so the
                                            // first chunk can't divide by zero. E.g. 3,000,000
                                            // bytes after 2.6 s gives 3,000,000 / (2 + 1) =
                                            // 1,000,000 B/s.
                                            var speed = totalRead / ((long)timeSpent.TotalSeconds + 1);
                                            // E.g. 1,048,576 of 4,194,304 bytes gives 25.0.
                                            // Convert.ToInt32 rounds for the text while the cast
                                            // truncates for the bar, so 24.6 shows 25 in the text
                                            // and 24 on the bar.
                                            var progressPercentage = (((double)totalRead * 1) / ((double)total * 1)) * 100;
                                            var prog = System.Convert.ToInt32(progressPercentage);
                                            CurrentProgress = (int)progressPercentage;
                                            CurrentProgressTxt = prog.ToString() + " % " + Resources.InstallOfFileComplete + " ( " + FormatSizeBinary(speed) + " )";
                                        }
                                    }
                                }
                                while (moreToRead);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception shows the error text and cancels the token, so DoWork handles
                    // it the same way as a user cancel.
                    DownloadInfo = Resources.InstallError ?? "";
                    token.Cancel();
                }
            }
        }
        /// <summary>
        /// Divides by 1024 until the value drops below 1024, stepping up the unit each time. E.g.
        /// 1,536,000 goes to 1500 and then about 1.46, printed as "1.5 MB/s".
        /// </summary>
        private static string FormatSizeBinary(long size)
        {
            string[] units = { "B/s", "KB/s", "MB/s", "GB/s" };
            double sizeInBytes = size;
            int unit = 0;

            while (sizeInBytes >= 1024 && unit < units.Length)
            {
                sizeInBytes /= 1024;
                unit++;
            }

            return $"{sizeInBytes:0.0} {units[unit]}";
        }

        /// <summary>
        /// This and the following setters raise a change notification only when the value actually
        /// differs.
        /// </summary>
        public int CurrentProgress
        {
            get => _currentProgress;
            set
            {
                if (_currentProgress != value)
                {
                    _currentProgress = value;
                    NotifyPropertyChanged(nameof(CurrentProgress));
                }
            }
        }

        public string CurrentProgressTxt
        {
            get => _currentProgressTxt;
            set
            {
                if (_currentProgressTxt != value)
                {
                    _currentProgressTxt = value;
                    NotifyPropertyChanged(nameof(CurrentProgressTxt));
                }
            }
        }

        public int TotalProgress
        {
            get => _totalProgress;
            set
            {
                if (_totalProgress != value)
                {
                    _totalProgress = value;
                    NotifyPropertyChanged(nameof(TotalProgress));
                }
            }
        }

        public string TotalProgressTxt
        {
            get => _totalProgressTxt;
            set
            {
                if (_totalProgressTxt != value)
                {
                    _totalProgressTxt = value;
                    NotifyPropertyChanged(nameof(TotalProgressTxt));
                }
            }
        }
        public string ChangeLog
        {
            get => _changelog;
            set
            {
                if (_changelog != value)
                {
                    _changelog = value;
                    NotifyPropertyChanged(nameof(ChangeLog));
                }
            }
        }
        public string Version
        {
            get => _version;
            set
            {
                if (_version != value)
                {
                    _version = value;
                    NotifyPropertyChanged(nameof(Version));
                }
            }
        }
        public string NewVersion
        {
            get => _newversion;
            set
            {
                if (_newversion != value)
                {
                    _newversion = value;
                    NotifyPropertyChanged(nameof(NewVersion));
                }
            }
        }

        public string DownloadInfo
        {
            get => _downloadInfo; 
            set
            {
                if (_downloadInfo != value)
                {
                    _downloadInfo = value;
                    NotifyPropertyChanged(nameof(DownloadInfo));
                }
            }
        }

        public bool IsDownloading
        {
            get => _isdownloading;
            set
            {
                if (_isdownloading != value)
                {
                    _isdownloading = value;
                    NotifyPropertyChanged(nameof(IsDownloading));
                }
            }
        }

        public bool IsIdle
        {
            get => _isidle;
            set
            {
                if (_isidle != value)
                {
                    _isidle = value;
                    NotifyPropertyChanged(nameof(IsIdle));
                }
            }
        }

        /// <summary>
        /// Created once on first access. It switches idle off and downloading on before the worker
        /// starts, so bound buttons update at once.
        /// </summary>
        public ICommand Download => _download ?? (_download = new RelayCommand(_ =>
        {
            IsIdle = false;
            IsDownloading = true;
            DownloadContent();
        }));

        public ICommand Cancel => _cancel ?? (_cancel = new RelayCommand(_ =>
        {
            CancelDownloadContent();
        }));

        public event EventHandler DownloadCompleted;

        public event EventHandler DownloadCancelled;

        private void DownloadContent()
        {
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Holds the token source for the file currently downloading; DoWork replaces it for each
        /// URL. Cancelling before any download has started does nothing.
        /// </summary>
        CancellationTokenSource _cancelationToken;
        private void CancelDownloadContent()
        {
            _cancelationToken?.Cancel();
        }
        /// <summary>
        /// Uses the text after the last '/', e.g. ".../setup.exe" becomes setup.exe in the user's
        /// temp folder.
        /// </summary>
        private static string GetTempFileNameByUrl(string url)
        {
            var filename = url.Split('/')[url.Split('/').Length - 1];
            return Path.Combine(Path.GetTempPath(), filename);
        }
        /// <summary>
        /// Declared async void, so the worker's call returns at the first await and the rest of the
        /// loop runs as a continuation.
        /// </summary>
        private async void DoWork(object sender, DoWorkEventArgs e)
        {
            // Restarts from zero if an earlier run left progress at 100.
            if (CurrentProgress >= 100)
                CurrentProgress = 0;
            int progress = CurrentProgress;
            TotalProgressTxt = progress.ToString() + " % " + Resources.InstallProcessedTotal;

            var totalNumberOfSteps = _urls.Count;
            var currentStep = 1;

            foreach (var file in _urls)
            {
                Uri uri = new Uri(file);
                var targetFileName = Path.GetFileName(uri.LocalPath);
                
                DownloadInfo = Resources.InstallDownloading + " " + targetFileName;

                var filename = GetTempFileNameByUrl(file);
                var token = new CancellationTokenSource();
                _cancelationToken = token;

                await HttpGetForLargeFile(file, filename, token);

                if (token.Token.IsCancellationRequested)
                {
                    DownloadCancelled?.Invoke(this, new EventArgs());
                    return;
                }

                // Integer division spreads 100 across the steps, e.g. one URL gives 100, and three
                // give 33, 66 and 99.
                TotalProgress = (currentStep * (100 / totalNumberOfSteps));
                progress = TotalProgress;
                TotalProgressTxt = progress.ToString() + " % " + Resources.InstallProcessedTotal;
                // Moves on to the next step number for the next URL.
                progress = currentStep;
                currentStep = progress + 1;
            }
            DownloadCompleted?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Deletes the temp file of every URL whose file exists.
        /// </summary>
        private void CleanTempFiles()
        {
            foreach (var file in _urls.Select(GetTempFileNameByUrl).Where(File.Exists))
            {
                File.Delete(file);
            }
        }
    }
}
