/*
 * Builds a self-extracting portable package of the player and the current project. ZipContent
 * drives the sequence: AsyncFileCopier copies the player files and the project into a temporary
 * Portable folder under the export path, and AsyncFile7Ziper compresses that folder with the
 * bundled 7zr.exe. CreateSfxConfig then writes the extraction config, and AsyncFileConcat joins
 * the SFX module, config and archive into the final .exe. InitPaths derives all working paths, and
 * they move whenever PathToExport changes. A shared CancellationTokenSource lets Cancel stop both
 * the copy loop and the compressor process, while the progress properties drive the dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DevExpress.Mvvm;
using AlbeDor.Global;
using AlbeDor.UI.Strings;
using JetBrains.Annotations;
using AlbeDor.ViewModel.Base;
using NLog;
using Forms = System.Windows.Forms;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class ExportToSfxViewModel : BaseDialogViewModel
    {
        #region Filenames
        private readonly string _projectPath;
        private readonly string _albeDorPath;
        private readonly string _sfxModule;
        private readonly string _zipExecutable;

        /// <summary>
        /// This file is copied with zero Length, so it does not advance copy progress. The SFX
        /// config names it literally as the program to start after extraction.
        /// </summary>
        private const string PlayerExecutableFilename = "AlbeDor.Visualizer.exe";

        #endregion

        #region Private readonly structs
        
        /// <summary>
        /// Length is the byte size used for copy progress; zero for entries that should not count
        /// toward it.
        /// </summary>
        private readonly record struct FileToCopy(string From, string To, long Length);
        
        #endregion

        #region Private fields
        
        /// <summary>
        /// InitPaths sets these four paths from PathToExport. ZipContent later replaces
        /// _destFilename with a name taken from the project file.
        /// </summary>
        private string _portableTmpPath;
        private string _zipFilename;
        private string _configName;
        private string _destFilename;
        private int _currentProgress;
        private string _currentProgressTxt = string.Empty;
        private bool _isZipping;
        private readonly record struct TaskAsyncProgress(int ProgressPercentage, string Text);
        /// <summary>
        /// A new source is created at the start of each ZipContent run. Before the first run it is
        /// null, and CancelZipContent does nothing.
        /// </summary>
        private CancellationTokenSource _cts;
        private string _pathToExport = string.Empty;
        #endregion
        
        #region Commands

        public ICommand SelectFolderCommand => _selectFolderCommand ??= new RelayCommand(_ => DoSelectFolder());
        private ICommand _selectFolderCommand;
        
        /// <summary>
        /// The async lambda keeps the UI responsive while ZipContent awaits the copy and
        /// compression work.
        /// </summary>
        public ICommand CreateSfx => _createSfx ??= new RelayCommand(async _ => await ZipContent());
        private ICommand _createSfx;
        
        public ICommand Cancel => _cancel ??= new RelayCommand(_ => CancelZipContent());
        private ICommand _cancel;
        
        public ICommand Close => _close ??= new RelayCommand(_ => DoClose());
        private ICommand _close;
        
        #endregion
        
        #region Constructor
        
        /// <summary>
        /// Assigning the property rather than the field runs InitPaths, so the temp and output
        /// paths start under the project folder. The SFX module and the compressor are expected
        /// beside the player in albeDorPath.
        /// </summary>
        public ExportToSfxViewModel(string albeDorPath, string projectPath)
        {
            _albeDorPath = albeDorPath;
            _projectPath = projectPath;
            PathToExport = _projectPath;
            
            _sfxModule = Path.Combine(_albeDorPath, "7zSD.sfx");
            _zipExecutable = Path.Combine(_albeDorPath, "7zr.exe");
        }

        #endregion

        /// <summary>
        /// Runs on a thread-pool thread from ZipContent. It rebuilds the temp folder, gathers the
        /// file list with the total byte size, and renames the project file's target to sample.lcdz
        /// before copying each entry. It returns the project file's name without extension, or an
        /// empty string when no .lcdz file is found or a target has no directory.
        /// </summary>
        private string AsyncFileCopier(out int error)
        {
            error = 0;
            IProgress<TaskAsyncProgress> progress = new Progress<TaskAsyncProgress>(value =>
            {
                CurrentProgress = value.ProgressPercentage;
                CurrentProgressTxt = Resources.Sfx_Copying ?? "";
            });
            // Deleting first keeps files from an earlier export out of the archive.
            CleanTmpPortableFolder();
            Directory.CreateDirectory(_portableTmpPath);
            var filesToCopy = new List<FileToCopy>();
            // TrimEnd strips a trailing backslash so that FullName matches the start of each
            // file's DirectoryName in the replacement done by AddFilesToCopy.
            var albeDorDir = new DirectoryInfo(_albeDorPath.TrimEnd('\\'));
            // These searches include all subfolders, so matching .dll and .json files deeper in
            // the tree are also picked up, with their relative folders kept.
            var dirSize = AddFilesToCopy(albeDorDir, filesToCopy, "*.dll");
            dirSize += AddFilesToCopy(albeDorDir, filesToCopy, "*.json");
            // Replacing the albeDor root instead of the subfolder keeps Pictures and Shaders as
            // subfolders in the temp tree.
            dirSize += AddFilesToCopy(Path.Combine(albeDorDir.FullName, "Pictures"), filesToCopy, "*.*", albeDorDir.FullName);
            dirSize += AddFilesToCopy(Path.Combine(albeDorDir.FullName, "Shaders"), filesToCopy, "*.*", albeDorDir.FullName);
            filesToCopy.Add(
                new FileToCopy(Path.Combine(_albeDorPath, PlayerExecutableFilename), Path.Combine(_portableTmpPath, PlayerExecutableFilename), 0)
            );
            // Project files land under Portable\sample. With the project folder as replaceFrom,
            // <project>\a.lcdz maps to <temp>\sample\a.lcdz, which matches the path in the SFX
            // config.
            dirSize += AddFilesToCopy(_projectPath, filesToCopy, "*.*",
                replaceTo: Path.Combine(_portableTmpPath, "sample"));
            // Save just the name of the project file. We need to save the file with this name into root directory
            FileToCopy? zipName = filesToCopy.FirstOrDefault(x => x.To.EndsWith(".lcdz"));
            // FirstOrDefault on a struct list returns a default entry with a null To when nothing
            // matches, and the nullable wrapper is never null. This emptiness check is therefore
            // what detects a missing project file.
            if(string.IsNullOrEmpty(zipName.Value.To)) return string.Empty;
            var zip = Path.GetFileNameWithoutExtension(zipName.Value.To);
            // Copy the project file under the name sample.lcdz, which the player opens
            filesToCopy.Add(zipName.Value with { To = Path.Combine(Path.GetDirectoryName(zipName.Value.To) ?? string.Empty, "sample.lcdz") });
            // Remove compares record structs by value and drops the original entry, so the project
            // file is copied once, under the new name only.
            filesToCopy.Remove(zipName.Value);
            var progressPosition = 0L;
            foreach (var item in filesToCopy)
            {
                // Cancellation throws here, between files, and ZipContent's catch turns it into
                // the cancelled message.
                _cts.Token.ThrowIfCancellationRequested();
                // The percentage is the bytes of earlier entries over the total. For example, 500
                // of 2000 bytes gives 25. Entries with zero Length leave the position unchanged.
                progress.Report(new TaskAsyncProgress((int)(100D * progressPosition / dirSize), Path.GetFileName(item.From)));
                var directoryName = Path.GetDirectoryName(item.To);
                if(directoryName == null) return string.Empty;
                Directory.CreateDirectory(directoryName);
                // Missing sources are skipped without error but still add their Length to the
                // position.
                if(File.Exists(item.From))
                    File.Copy(item.From, item.To, true);
                progressPosition += item.Length;
            }
            return zip;
        }

        /// <summary>
        /// This overload takes a path string; the DirectoryInfo overload below holds the mapping
        /// rules.
        /// </summary>
        private long AddFilesToCopy(string dir, List<FileToCopy> files, string filesExtension, [CanBeNull] string replaceFrom = null,
            [CanBeNull] string replaceTo = null)
        {
            var directory = new DirectoryInfo(dir);
            return AddFilesToCopy(directory, files, filesExtension, replaceFrom, replaceTo);
        }
        
        /// <summary>
        /// Appends every file under dir that matches the pattern, in all subfolders, and returns
        /// their total size. Each target is the file's folder path with replaceFrom swapped for
        /// replaceTo. The defaults map dir onto the temp root: with dir C:\P, file C:\P\x\y.txt and
        /// temp T, the target is T\x\y.txt.
        /// </summary>
        private long AddFilesToCopy(DirectoryInfo dir, List<FileToCopy> files, string filesExtension, [CanBeNull] string replaceFrom = null,
            [CanBeNull] string replaceTo = null)
        {
            replaceFrom ??= dir.FullName;
            replaceTo ??= _portableTmpPath;
            long length = 0;
            foreach (var file in dir.GetFiles(filesExtension, SearchOption.AllDirectories))
            {
                if ((file.Attributes & FileAttributes.Directory) != 0) continue;
                if (file.DirectoryName == null)
                    files.Add(new FileToCopy(file.Name, file.Name, file.Length));
                else
                {
                    // String.Replace substitutes every occurrence in the path, not only the
                    // leading one.
                    var dirName = file.DirectoryName.Replace(replaceFrom, replaceTo);
                    files.Add(new FileToCopy(file.FullName, Path.Combine(dirName, file.Name), file.Length));
                }
                length +=file.Length;
            }
            return length;
        }

        public string PathToExport
        {
            get => _pathToExport;
            set
            {
                // Assigning the same path returns early and does not recompute the working paths.
                if (_pathToExport == value) return;
                _pathToExport = value;
                InitPaths();
                NotifyPropertyChanged(nameof(PathToExport));
            }
        }

        public int CurrentProgress {
            get { return _currentProgress; }
            set {
                if (_currentProgress == value) return;
                _currentProgress = value;
                NotifyPropertyChanged("CurrentProgress");
            }
        }

        public string CurrentProgressTxt {
            get { return _currentProgressTxt; }
            set {
                if (_currentProgressTxt == value) return;
                _currentProgressTxt = value;
                NotifyPropertyChanged("CurrentProgressTxt");
            }
        }

        public bool IsZipping {
            get { return _isZipping; }
            set {
                if(_isZipping == value) return;
                _isZipping = value;
                NotifyPropertyChanged(nameof(IsZipping));
            }
        }

        /// <summary>
        /// Runs the whole export and reports each outcome through ResetProgress, which clears
        /// IsZipping and shows the message. Only a full success reaches OpenFolderInExplorer and
        /// DialogResult true. The temp folder is removed after compression whether or not it
        /// succeeded, and the archive and config files are removed after concatenation or on
        /// failure.
        /// </summary>
        private async Task ZipContent()
        {
            IsZipping = true;
            _cts = new CancellationTokenSource();
            var errorCode = 0;
            var errorMessage = string.Empty;
            try
            {
                // The copy runs off the UI thread. The lambda writes the out parameter before the
                // task completes, so errorCode is read only after the await.
                var filename = await Task.Run(() => AsyncFileCopier(out errorCode));
                if (string.IsNullOrEmpty(filename) || errorCode != 0)
                {
                    ResetProgress(errorCode != 0 ? Resources.Sfx_ErrorCopy : Resources.Sfx_Projecterror);
                    CleanTmpPortableFolder();
                    return;
                }
                // The package is named after the project file; for example, demo.lcdz produces
                // demo.exe in the export folder.
                _destFilename = Path.Combine(PathToExport, filename + ".exe");
                errorCode = await AsyncFile7Ziper();
                // Maps the compressor's exit code to a message. -1 lines up with the
                // kill-on-cancel path in AsyncFile7Ziper, and any code not listed, including 0,
                // gives an empty message.
                errorMessage = errorCode switch {
                    -1 => Resources.Sfx_Cancelled,
                    1 => Resources.Sfx_ArchiveError,
                    2 => Resources.Sfx_ArchiveError,
                    8 => Resources.Sfx_MemoryError,
                    255 => Resources.Sfx_UserStop,
                    _ => "",
                };
                CleanTmpPortableFolder();
                ResetProgress(errorMessage);
                if (errorCode != 0)
                {
                    CleanTmpFiles();
                    return;
                }
            }
            catch (Exception e)
            {
                // This catch handles cancellation during copying and any exception from the copy
                // or compression steps.
                ResetProgress(e is OperationCanceledException ? Resources.Sfx_Cancelled : e.Message);
                CleanTmpPortableFolder();
                CleanTmpFiles();
                return;
            }

            CurrentProgress = 100;
            CurrentProgressTxt = string.Empty;
            // The config is written only after compression succeeds, because AsyncFileConcat
            // places it between the module and the archive.
            CreateSfxConfig();
            try
            {
                errorCode = await Task.Run(AsyncFileConcat);
            }
            catch (Exception e)
            {
                ResetProgress(e.Message);
            }
            CleanTmpFiles();
            // The existence check also catches a failure inside AsyncFileConcat that happened
            // after the old output was deleted.
            if ( errorCode != 0 || !File.Exists(_destFilename)) {
                ResetProgress(Resources.Sfx_ErrorCopy);
                return;
            }
            ResetProgress("");
            // Show the folder in explorer
            _destFilename.OpenFolderInExplorer(true);
            DialogResult = true;
        }

        private void ResetProgress(string message = "")
        {
            IsZipping = false;
            CurrentProgress = 0;
            CurrentProgressTxt = message;

        }
        
        /// <summary>
        /// The lines use the 7-Zip SFX configuration format between the Install markers. They turn
        /// off the progress window and start the player after extraction with the relative project
        /// path and the argument sfx.
        /// </summary>
        private void CreateSfxConfig()
        {
            var config = new List<string>
            {
                @";!@Install@!UTF-8!",
                @"Progress=""no""",
                @"ExecuteFile=""AlbeDor.Visualizer.exe""",
                @"ExecuteParameters="".\\sample\\sample.lcdz sfx""",
                @";!@InstallEnd@!"
            };
            File.WriteAllLines(_configName, config);
        }

        /// <summary>
        /// The output is the module bytes, then the config text, then the archive, in that order.
        /// The old output is deleted first because OpenWrite does not truncate an existing file.
        /// Any exception returns -1.
        /// </summary>
        private int AsyncFileConcat()
        {
            try
            {
                File.Delete(_destFilename);
                using Stream destStream = File.OpenWrite(_destFilename);
                ReadOnlySpan<string> readOnlySpan = [_sfxModule, _configName, _zipFilename];
                foreach (var srcFilename in readOnlySpan)
                {
                    using var srcStream = File.OpenRead(srcFilename);
                    srcStream.CopyTo(destStream);
                }
            }
            catch
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Starts 7zr.exe to add the temp folder's contents to the archive and returns its exit
        /// code. Progress comes from parsing redirected standard output. On cancellation the
        /// process is killed and awaited, so ExitCode can still be read.
        /// </summary>
        private async Task<int> AsyncFile7Ziper()
        {
            File.Delete(_zipFilename);
            // The trailing wildcard adds the folder's contents rather than the Portable folder
            // itself, so the archive root holds the player files and the sample folder directly.
            var folder = _portableTmpPath + "\\*";
            IProgress<TaskAsyncProgress> progress = new Progress<TaskAsyncProgress>(value =>
            {
                CurrentProgress = value.ProgressPercentage;
                CurrentProgressTxt = Resources.Sfx_Ziping ?? "";
            });
            var process = new Process
            {
                StartInfo =
                {
                    FileName = _zipExecutable,
                    Arguments = $" a -mx5 -bsp1 -bse1 -bso1 \"{_zipFilename}\" \"{folder}\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                }
            };
            process.OutputDataReceived += (_, e) =>
            {
                if (e.Data == null) return;
                var split = e.Data.Trim().Split(' ');
                // Only a line that splits into exactly four space-separated tokens, with the first
                // ending in a percent sign, counts. For example, "45% 3 + a.dll" reports 45 with
                // a.dll as the text.
                if (split.Length == 4 && split[0].EndsWith("%"))
                    progress.Report(new TaskAsyncProgress(int.Parse(split[0].Remove(split[0].Length - 1)), split[3]));
            };
            try
            {
                process.Start();
                process.BeginOutputReadLine();
                await process.WaitForExitAsync(_cts.Token);
            }
            catch (OperationCanceledException)
            {
                process.Kill();
                await process.WaitForExitAsync();
            }
            return process.ExitCode;
        }
        
        private void DoSelectFolder()
        {
            var folderBrowser = new Forms.FolderBrowserDialog { InitialDirectory = PathToExport };
            if(folderBrowser.ShowDialog() == Forms.DialogResult.OK)
                PathToExport = folderBrowser.SelectedPath;
        }

        /// <summary>
        /// This only signals the token; the copy loop and WaitForExitAsync observe it.
        /// </summary>
        public void CancelZipContent()
        {
            _cts?.Cancel();
        }

        private void DoClose()
        {
            DialogResult = false;
        }
        
        /// <summary>
        /// Failures are swallowed, so a locked file leaves the folder in place without raising an
        /// error.
        /// </summary>
        private void CleanTmpPortableFolder()
        {
            try
            {
                if(Directory.Exists(_portableTmpPath))
                    Directory.Delete(_portableTmpPath, true);
            }
            catch { /*Ignore any error*/}
        }
        
        private void CleanTmpFiles()
        {
            try
            {
                File.Delete(_zipFilename);
                File.Delete(_configName);
            }
            catch { /*Ignore any error*/}
        }
        
        /// <summary>
        /// Derives each working file from the export folder: the Portable temp tree, Portable.7z,
        /// Config.txt and a default output name.
        /// </summary>
        private void InitPaths()
        {
            _portableTmpPath = Path.Combine(PathToExport, "Portable");
            _zipFilename = Path.Combine(PathToExport, "Portable.7z");
            _configName = Path.Combine(PathToExport, "Config.txt");
            _destFilename = Path.Combine(PathToExport, "AlbeDor.Portable.exe");
            
        }


    }
}
