/*
 * Base view model for a report visualization page shown in the property grid. It supplies the
 * standard section properties: the page name and page type. It also handles picking images.
 * SelectFile opens a file dialog and passes the chosen path to OnNewFileSelected.
 * OnNewFileSelected copies the file into the project's visualization folder, asking the user when
 * the name is already taken, and returns the bare file name to store on the model. Images lists
 * the .jpg and .png files in that folder. Changing PageType swaps the whole page through the
 * history command builder.
 */
using DevExpress.XtraReports.UI;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helper = AlbeDor.Global.Helper;

namespace AlbeDor.ViewModel.PropertyGridItems.Report
{
    public abstract class ReportVisualizationPageVM<T> : TreeVM<T>, IReportVisualizationPageVM<T> where T : LCReportVisualizationPage
    {
        private readonly IInteractionService _interactionService;
        private readonly IProjectManager _projectManager;
        private readonly ProjectSettings _projectSettings;

        /// <summary>
        /// Only files with these extensions are offered by Images.
        /// </summary>
        private readonly string[] _fileExtensions = new[]
        {
            ".jpg", ".png"
        };


        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected ReportVisualizationPageVM(T model, IProjectManager projectManager, IInteractionService interactionService, ISettingsService settingsService) : base(model)
        {
            _projectManager = projectManager;
            _interactionService = interactionService;

            // Read once at construction. LastOpenedResourcesFolderPath reads and writes its
            // remembered folder through this object.
            _projectSettings = settingsService.GetSettings(SettingsType.Project) as ProjectSettings;
        }


        /// <summary>
        /// If the saved folder is empty or no longer exists, the project's visualization folder is
        /// returned instead. The setter stores the value as given, without checking it.
        /// </summary>
        public string LastOpenedResourcesFolderPath
        {
            get
            {
                var openedFolder = _projectSettings.VisualizationResourcesFolderPath.Value;

                if (string.IsNullOrEmpty(openedFolder) || !Directory.Exists(openedFolder))
                {
                    return LCFileManager.GetVisualizationFolderPath(_projectManager.GetProjectPath());
                }

                return openedFolder;
            }
            set
            {
                _projectSettings.VisualizationResourcesFolderPath.Value = value;
            }
        }

        /// <summary>
        /// Rebuilt on every get, which also creates the visualization folder if it is missing.
        /// </summary>
        public Dictionary<string, string> Images => GetFilesFromResourceFolderByExtension();

        public LCReportVisualizationPage.PageTypes PageType
        {
            get => Model.PageType;
            // The setter does not write Model.PageType. It passes the current model and a new page
            // of the chosen type to the history command builder, which performs the swap.
            set => HistoryCommandBuilder.Current.ChangeVisualizationPage(Model, GetVisualizationPageByType(value));
        }

        /// <summary>
        /// Стандартные свойства
        /// </summary>
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            return new List<ControlDescription>()
            {
                new ControlDescription() {PropertyName = "Name",DisplayName = UI.Strings.Resources.Title,Control = ControlEnum.TextEdit,IsEnabled = true,Category = UI.Strings.Resources.Section},
                new ControlDescription() {PropertyName = "PageType",DisplayName = UI.Strings.Resources.Type,Control = ControlEnum.DocVisualizationType,ItemSource = Helper.GetEnumValues<LCReportVisualizationPage.PageTypes>(),IsEnabled = true,Category = UI.Strings.Resources.Section}
            };
        }

        /// <summary>
        /// Explicit interface implementation that lets interface callers reach the protected
        /// standard list.
        /// </summary>
        List<ControlDescription> IReportVisualizationPageVM<T>.GetStandardPropertyColl()
        {
            return GetStandardPropertyColl();
        }

        protected override List<ControlDescription> GetAttachPropertyColl()
        {
            return GetStandardPropertyColl();
        }

        /// <summary>
        /// The dialog always opens in the project's visualization folder, not the remembered
        /// folder. On cancel, path stays empty, and OnNewFileSelected returns an empty string
        /// because File.Exists is false for it.
        /// </summary>
        internal async Task<string> SelectFile()
        {
            var path = string.Empty;

            var openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = UI.Strings.Resources.FileDialog_image_filter_visualisation,
                InitialDirectory = LCFileManager.GetVisualizationFolderPath(_projectManager.GetProjectPath())
            };

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && openFileDialog.CheckFileExists)
            {
                path = openFileDialog.FileName;
            }

            return await OnNewFileSelected(path);
        }

        protected async Task<string> OnNewFileSelected(string path)
        {
            try
            {
                // Guards against the empty path from a cancelled dialog and against files deleted
                // after they were picked.
                if (!File.Exists(path))
                    return string.Empty;

                var fileName = Path.GetFileName(path);
                var directoryName = Path.GetDirectoryName(path);

                if (string.IsNullOrEmpty(fileName))
                    return string.Empty;

                var folderPath = LCFileManager.GetVisualizationFolderPath(_projectManager.GetProjectPath());

                LCFileManager.CreateIfNotExist(folderPath, FileAttributes.Directory);

                var newFilePath = Path.Combine(folderPath, fileName);

                // A file already inside the visualization folder is used in place without copying.
                // The directory comparison ignores case.
                if (!folderPath.Equals(directoryName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (File.Exists(newFilePath))
                    {
                        // Item1 is the user's choice and Item2 is the new name for Rename. Any
                        // other choice returns empty before the waiting indicator is raised.
                        var dialogResult = _interactionService.ShowFileConflictDialog(newFilePath);
                        switch (dialogResult.Item1)
                        {
                            default:
                                return string.Empty;
                            case FileConflictDialogResults.Replace:
                                // The copy runs on a background task while the waiting indicator
                                // is shown. The finally block clears the indicator whether the
                                // copy succeeds or throws.
                                LCApplication.Instance.RaiseApplicationIsWaiting(true, UI.Strings.Resources.FileCopyProcess);
                                await Task.Factory.StartNew(() =>
                                {
                                    CopyFile(path, newFilePath, true);
                                });
                                break;
                            case FileConflictDialogResults.Rename:
                                // The copy does not overwrite. If the new name also exists,
                                // File.Copy throws, the catch shows the error, and an empty string
                                // is returned.
                                newFilePath = Path.Combine(folderPath, dialogResult.Item2);
                                fileName = dialogResult.Item2;
                                LCApplication.Instance.RaiseApplicationIsWaiting(true, UI.Strings.Resources.FileCopyProcess);
                                await Task.Factory.StartNew(() =>
                                {
                                    CopyFile(path, newFilePath, false);
                                });
                                break;
                        }
                    }
                    else
                    {
                        LCApplication.Instance.RaiseApplicationIsWaiting(true, UI.Strings.Resources.FileCopyProcess);
                        await Task.Factory.StartNew(() =>
                        {
                            CopyFile(path, newFilePath, false);
                        });
                    }
                }

                // Remembers the folder the file was picked from, not the folder it was copied to.
                LastOpenedResourcesFolderPath = Helper.GetDirectoryName(path);

                // Only the name is returned. Callers store it relative to the visualization
                // folder.
                return fileName;
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user and logged, and execution then falls through to
                // return an empty string.
                _interactionService.ShowErrorBox(ex.Message, UI.Strings.Resources.Window_Error);
                Logger.Error(ex);
            }
            finally
            {
                // Runs on every exit, including the early returns, so clearing the indicator must
                // tolerate it never having been raised.
                LCApplication.Instance.RaiseApplicationIsWaiting(false, string.Empty);
            }

            return string.Empty;
        }

        protected Dictionary<string, string> GetFilesFromResourceFolderByExtension()
        {
            var folderPath = LCFileManager.GetVisualizationFolderPath(_projectManager.GetProjectPath());

            LCFileManager.CreateIfNotExist(folderPath, FileAttributes.Directory);

            // Subfolders are not searched, and only the bare file names are kept.
            var files = Directory.GetFiles(folderPath, "*", SearchOption.TopDirectoryOnly).Where(x => LCFileManager.FileNameExtensionMatch(x, _fileExtensions)).Select(Path.GetFileName).ToList();

            // Key and value are both the file name, for use as a combo box item source.
            return files.ToDictionary(a => a, b => b);
        }

        private void CopyFile(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        /// <summary>
        /// Each call builds a new page for the current project path. Unrecognised types fall back
        /// to the first page type.
        /// </summary>
        private LCReportVisualizationPage GetVisualizationPageByType(LCReportVisualizationPage.PageTypes pageType)
        {
            switch (pageType)
            {
                case LCReportVisualizationPage.PageTypes.Visualization1:
                    return new LCReportVisualizationPage1(_projectManager.GetProjectPath());
                case LCReportVisualizationPage.PageTypes.Visualization2:
                    return new LCReportVisualizationPage2(_projectManager.GetProjectPath());
                case LCReportVisualizationPage.PageTypes.Visualization3:
                    return new LCReportVisualizationPage3(_projectManager.GetProjectPath());
                default:
                    return new LCReportVisualizationPage1(_projectManager.GetProjectPath());
            }
        }
    }
}
