/*
 * Base view model for effects that play a media file kept in the project's scenarios folder. It
 * holds the application settings, interaction service and project manager for subclasses. Its
 * FileName setter and OnNewFileSelected both point the model at that folder before handing the
 * bare file name to the subclass's SetFileName. Files picked from elsewhere are copied into the
 * folder first, with a dialog when the name already exists there. A FileNameChanged subscription,
 * made in the constructor and removed in Dispose, marks the model as changed and refreshes the
 * grid.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Settings;
using AlbeDor.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlbeDor.ViewModel.Services;
using AlbeDor.Model.Services;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects
{
    public abstract class BaseMediaEffectVM<T> : Base.EffectVM<T> where T : BaseMediaEffect
    {
        protected readonly ApplicationSettings ApplicationSettings;
        protected readonly IInteractionService InteractionService;//FOR NEW FILE PATH ERROR ASK USER
        protected readonly IProjectManager ProjectManager;

        public abstract string LastOpenedResourcesFolderPath { get; set; }

        public BaseMediaEffectVM(T model, ISettingsService settingsService, IInteractionService interactionService, IProjectManager projectManager) : base(model, interactionService)
        {
            ArgumentNullException.ThrowIfNull(interactionService);
            ArgumentNullException.ThrowIfNull(projectManager);
            ArgumentNullException.ThrowIfNull(settingsService);
            ArgumentNullException.ThrowIfNull(model);

            InteractionService = interactionService;
            ProjectManager = projectManager;
            // The cast uses as, so this field is null if the service returns a settings object of
            // another type.
            ApplicationSettings = settingsService.GetSettings(SettingsType.Application) as ApplicationSettings;

            model.FileNameChanged += Model_FileNameChanged;
        }

        /// <summary>
        /// The model's resources path is set to the current project's scenarios folder before
        /// SetFileName runs.
        /// </summary>
        public string FileName
        {
            get => Model.FileName;
            set
            {
                var scenariosFolderPath = LCFileManager.GetScenariosFolderPath(ProjectManager.GetProjectPath());
                Model.SetResourcesPath(scenariosFolderPath);
                SetFileName(value);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            Model.FileNameChanged -= Model_FileNameChanged;
        }

        /// <summary>
        /// Brings a chosen file into the scenarios folder and selects it; a path that does not
        /// exist is ignored. The busy indicator raised before a copy is cleared in finally on every
        /// exit, including early returns and errors.
        /// </summary>
        protected void OnNewFileSelected(string path)
        {
            try
            {
                if (!File.Exists(path))
                    return;

                var fileName = Path.GetFileName(path);
                var dirPath = Path.GetDirectoryName(path);
                var scenariosFolderPath = LCFileManager.GetScenariosFolderPath(ProjectManager.GetProjectPath());

                Model.SetResourcesPath(scenariosFolderPath);
                LCFileManager.CreateIfNotExist(scenariosFolderPath, FileAttributes.Directory);

                var newFilePath = Path.Combine(scenariosFolderPath, fileName);
                Task? copyTask = null;

                // A file already inside the scenario folder needs no copy; in that case copyTask
                // stays null and the file name is set directly.
                if (!scenariosFolderPath.Equals(dirPath, StringComparison.InvariantCultureIgnoreCase))//если файл выбран не из папки ресурсов сценария
                {
                    if (File.Exists(newFilePath))//если файл есть в папке ресурсов сценария
                    {
                        var dialogResult = InteractionService.ShowFileConflictDialog(newFilePath);
                        // Any result other than Rename or Replace, such as cancelling, leaves
                        // everything untouched; Rename copies under the name returned by the
                        // dialog, Replace overwrites the existing file.
                        switch (dialogResult.Item1)
                        {
                            default:
                                return;
                            case FileConflictDialogResults.Rename:
                                newFilePath = Path.Combine(scenariosFolderPath, dialogResult.Item2);
                                fileName = dialogResult.Item2;

                                LCApplication.Instance.RaiseApplicationIsWaiting(true, Resources.FileCopyProcess);
                                copyTask = Task.Factory.StartNew(() => File.Copy(path, newFilePath, false));
                                break;
                            case FileConflictDialogResults.Replace:
                                LCApplication.Instance.RaiseApplicationIsWaiting(true, Resources.FileCopyProcess);
                                copyTask = Task.Factory.StartNew(() => File.Copy(path, newFilePath, true));
                                break;
                        }
                    }
                    else
                    {
                        LCApplication.Instance.RaiseApplicationIsWaiting(true, Resources.FileCopyProcess);
                        copyTask = Task.Factory.StartNew(() => File.Copy(path, newFilePath, false));
                    }
                }

                // The copy runs on a task, but WaitAll blocks here until it ends. A failed copy
                // throws into the catch below, so the file name is set only after a successful
                // copy. The last opened folder is remembered only for files brought in from
                // outside.
                if (copyTask != null)
                {
                    Task.WaitAll(copyTask);

                    SetFileName(fileName);
                    LastOpenedResourcesFolderPath = Path.GetDirectoryName(path);
                }
                else
                {
                    SetFileName(fileName);
                }

                DoRefresh();
            }
            catch (Exception ex)
            {
                InteractionService.ShowErrorBox(ex.Message, Resources.Window_Error);
                LogManager.GetCurrentClassLogger().Error(ex);
            }
            finally
            {
                LCApplication.Instance.RaiseApplicationIsWaiting(false, string.Empty);
            }
        }

        protected abstract void SetFileName(string fileName);

        /// <summary>
        /// The folder is created first so the listing never targets a missing directory. Each file
        /// is keyed and valued by its bare name, the form SetFileName takes.
        /// </summary>
        protected Dictionary<string, string> GetFilesFromResourceFolderByExtension(string[] fileExtensions)
        {
            var scenariosFolderPath = LCFileManager.GetScenariosFolderPath(ProjectManager.GetProjectPath());
            LCFileManager.CreateIfNotExist(scenariosFolderPath, FileAttributes.Directory);

            return LCFileManager.GetFilesByExtension(scenariosFolderPath, string.Join(';', fileExtensions))
               .Select(Path.GetFileName)
               .ToDictionary(a => a, b => b);
        }

        /// <summary>
        /// Flags the model's file as changed, then refreshes the grid.
        /// </summary>
        private void Model_FileNameChanged(object? sender, EventArgs e)
        {
            Model.FileChanged = true;
            DoRefresh();
        }
    }
}
