/*
 * Drives the property grid for one report visualization section: it shows the section name and a
 * form for building a new page, then adds that page to the section. The form edits a detached
 * draft page held in _visualizationPageForAdd. The draft's concrete class, with one, two or three
 * image slots, follows PageType, and GetStandardPropertyColl lists only the slots that class has.
 * Image files are picked through a file dialog, copied into the project's visualization folder
 * when they lie elsewhere, and stored on the draft by file name only. AddNewPage gives the draft
 * an id, a parent and a name, records the addition with the history builder and then starts a
 * fresh draft of the same type.
 */
namespace AlbeDor.ViewModel.PropertyGridItems.Report
{
    using AlbeDor.CommonEntities.Enums;
    using AlbeDor.CommonEntities.Interfaces;
    using AlbeDor.Global;
    using AlbeDor.Model;
    using AlbeDor.Model.Entities.Base;
    using AlbeDor.Model.Entities.Report;
    using AlbeDor.Model.LT;
    using AlbeDor.Model.Services.CommandBuilder;
    using AlbeDor.Model.Services.ProjectManager;
    using AlbeDor.Model.Settings;
    using AlbeDor.UI.Strings;
    using Helper = AlbeDor.Global.Helper;
    using AlbeDor.ViewModel.Controls;
    using AlbeDor.ViewModel.DialogWindows;
    using AlbeDor.ViewModel.PropertyGridItems.Base;
    using AlbeDor.ViewModel.Services;
    using AlbeDor.ViewModel.Utils;
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Controls.Primitives;
    using Langs = global::AlbeDor.UI.Strings;

    public class ReportVisualizationVM<T> : TreeVM<T> where T : LCReportVisualization
    {
        #region Private properties
        private readonly IInteractionService _interactionService;
        private readonly IProjectManager _projectManager;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Read once in the constructor; the cast assumes GetSettings(SettingsType.Project) returns
        /// a ProjectSettings, otherwise the constructor throws InvalidCastException.
        /// </summary>
        private readonly ProjectSettings _projectSettings;
        private readonly DocumentationManager _documentationManager;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The draft page that the "add page" fields edit; it is outside the model until AddNewPage
        /// runs, and PageType replaces it with a new object, so any reference kept to the old draft
        /// stops following the form.
        /// </summary>
        LCReportVisualizationPage _visualizationPageForAdd = null;
        /// <summary>
        /// Extensions that let a file appear in the image combo boxes;
        /// GetFilesFromResourceFolderByExtension lists only .jpg and .png files.
        /// </summary>
        string[] _fileExtensions = new string[] { ".jpg", ".png" };
        #endregion

        public ReportVisualizationVM(T model, IProjectManager projectManager, IInteractionService interactionService,
            ISettingsService settingsService, DocumentationManager documentationManager) : base(model)
        {
            _projectManager = projectManager;
            _interactionService = interactionService;
            _settingsService = settingsService;
            _documentationManager = documentationManager;
            _projectSettings = (ProjectSettings)settingsService.GetSettings(SettingsType.Project);
            // The form always starts with a one-image draft, and the preview is built over that
            // same draft object.
            _visualizationPageForAdd = new LCReportVisualizationPage1(_projectManager.GetProjectPath());
            NewPreviewViewModel = new VisualizationPreviewViewModel(_visualizationPageForAdd);
        }

        /// <summary>
        /// Получить или задать последний открытый путь к папке с ресурсами.
        /// </summary>
        public string LastOpenedResourcesFolderPath
        {
            get
            {
                // An unset or empty setting falls back to the visualization folder of the current
                // project.
                var folderPath = _projectSettings.VisualizationResourcesFolderPath.Value;
                return string.IsNullOrEmpty(folderPath)
                    ? LCFileManager.GetVisualizationFolderPath(_projectManager.GetProjectPath())
                    : folderPath;
            }
            set
            {
                _projectSettings.VisualizationResourcesFolderPath.Value = value;
            }
        }

        /// <summary>
        /// Наименование добавляемой страницы визуализации.
        /// </summary>
        public string NewPageTitle
        {
            // Writes go straight to the draft, so the title typed here is the one AddNewPage
            // keeps; a name is generated only when it is blank or whitespace.
            get { return _visualizationPageForAdd.Name; }
            set { _visualizationPageForAdd.Name = value; }
        }

        /// <summary>
        /// Заголовок добавляемого изображения 1.
        /// </summary>
        public string NewImageTitle1
        {
            get => (_visualizationPageForAdd as LCReportVisualizationPage1).ImageTitle1;
            set
            {
                (_visualizationPageForAdd as LCReportVisualizationPage1).ImageTitle1 = value;
                NotifyPropertyChanged(nameof(NewImageTitle1));
            }
        }

        /// <summary>
        /// Файл добавляемого изображения 1.
        /// </summary>
        public string NewImageFileName1
        {
            get => (_visualizationPageForAdd as LCReportVisualizationPage1).ImageFileName1;
            // SelectImageFile passes a bare file name here, not a full path, because the file has
            // already been placed in the visualization folder.
            set
            {
                (_visualizationPageForAdd as LCReportVisualizationPage1).ImageFileName1 = value;
                // DoRefresh runs before the change notification for this property.
                DoRefresh();
                NotifyPropertyChanged(nameof(NewImageFileName1));
            }
        }

        /// <summary>
        /// Заголовок добавляемого изображения 2.
        /// </summary>
        public string NewImageTitle2
        {
            // Image 2 accessors assume a LCReportVisualizationPage2. The grid lists them only when
            // the page is one (see GetStandardPropertyColl).
            get => (_visualizationPageForAdd as LCReportVisualizationPage2).ImageTitle2;
            set
            {
                (_visualizationPageForAdd as LCReportVisualizationPage2).ImageTitle2 = value;
                NotifyPropertyChanged(nameof(NewImageTitle2));
            }
        }

        /// <summary>
        /// Файл добавляемого изображения 2.
        /// </summary>
        public string NewImageFileName2
        {
            get => (_visualizationPageForAdd as LCReportVisualizationPage2).ImageFileName2;
            set
            {
                (_visualizationPageForAdd as LCReportVisualizationPage2).ImageFileName2 = value;
                DoRefresh();
                NotifyPropertyChanged(nameof(NewImageFileName2));
            }
        }
        /// <summary>
        /// Заголовок добавляемого изображения 3.
        /// </summary>
        public string NewImageTitle3
        {
            // Slot 3 is reached through an as-cast to LCReportVisualizationPage3, and
            // GetStandardPropertyColl adds these rows only for such a draft.
            get => (_visualizationPageForAdd as LCReportVisualizationPage3).ImageTitle3;
            set
            {
                (_visualizationPageForAdd as LCReportVisualizationPage3).ImageTitle3 = value;
                NotifyPropertyChanged(nameof(NewImageTitle3));
            }
        }

        /// <summary>
        /// Файл добавляемого изображения 3.
        /// </summary>
        public string NewImageFileName3
        {
            get => (_visualizationPageForAdd as LCReportVisualizationPage3).ImageFileName3;
            set
            {
                (_visualizationPageForAdd as LCReportVisualizationPage3).ImageFileName3 = value;
                DoRefresh();
                NotifyPropertyChanged(nameof(NewImageFileName3));
            }
        }

        /// <summary>
        /// Предварительный просмотр добавляемой страницы документа визуализации.
        /// </summary>
        public VisualizationPreviewViewModel NewPreviewViewModel { get; set; }

        /// <summary>
        /// Тип страницы визуализации.
        /// </summary>
        public LCReportVisualizationPage.PageTypes PageType
        {
            // Read from the draft itself, so it always matches the class that
            // GetVisualizationPageByType built.
            get => _visualizationPageForAdd.PageType;
            set
            {
                // Any set, even to the current type, discards the draft together with its title
                // and image choices; AddNewPage relies on this to clear the form.
                _visualizationPageForAdd = GetVisualizationPageByType(value);
                // The preview is rebuilt because the old one was made over the discarded draft
                // object.
                NewPreviewViewModel = new VisualizationPreviewViewModel(_visualizationPageForAdd);
                DoRefresh();
            }
        }

        public string AddButton => Langs.Resources.Add;

        /// <summary>
        /// Rescans the folder on every read; GetStandardPropertyColl reads it once per image row,
        /// so a three-image draft scans it three times per build, and files copied in by
        /// OnNewFileSelected appear on the next build.
        /// </summary>
        public Dictionary<string, string> Images => GetFilesFromResourceFolderByExtension();

        /// <summary>
        /// Builds the rows from the current draft, so it has to be rebuilt after PageType changes
        /// the draft's class. Example: the six base rows are Name, NewPageTitle, PageType,
        /// AddButton, image 1 and caption 1; a LCReportVisualizationPage2 draft then gets image 2
        /// and caption 2, and the preview row closes the list.
        /// </summary>
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            var collection = new List<ControlDescription>
            {
                new() { PropertyName = nameof(Name), DisplayName = Langs.Resources.Title, Control = ControlEnum.TextEdit,
                    IsEnabled = true, Category = Langs.Resources.Section },

                #region Добавление новой страницы

                new() { PropertyName = nameof(NewPageTitle), DisplayName = Langs.Resources.Title, Control = ControlEnum.TextEdit,
                    IsEnabled = true, Category = Langs.Resources.AddPage },
                new() { PropertyName = nameof(PageType), DisplayName = Langs.Resources.Template, Control = ControlEnum.DocVisualizationType,
                    Category = Langs.Resources.AddPage, ItemSource = Helper.GetEnumValues<LCReportVisualizationPage.PageTypes>(), IsEnabled = true },
                new() { PropertyName = nameof(AddButton), DisplayName = Langs.Resources.Add, Control = ControlEnum.StandaloneButton,
                    Category = Langs.Resources.AddPage, Action = new Action(AddNewPage), ActionTitle = Langs.Resources.Add },
                new() { PropertyName = nameof(NewImageFileName1), DisplayName = Langs.Resources.Image1, Control = ControlEnum.ComboBoxLoadFile,
                    ItemSource = Images, Category = Langs.Resources.PageProperties,
                    Action = new Action(() => SelectImageFile(LCReportVisualizationPage.PageTypes.Visualization1))},
                new() { PropertyName = nameof(NewImageTitle1), DisplayName = Langs.Resources.Caption, Control = ControlEnum.MultilineTextEdit,
                    Category = Langs.Resources.PageProperties }
                #endregion
            };
            if (_visualizationPageForAdd is LCReportVisualizationPage2)
            {
                collection.Add(new() { PropertyName = nameof(NewImageFileName2), DisplayName = Langs.Resources.Image2, Control = ControlEnum.ComboBoxLoadFile,
                    ItemSource = Images, Category = Langs.Resources.PageProperties,
                    Action = new Action(() => SelectImageFile(LCReportVisualizationPage.PageTypes.Visualization2)) });
                collection.Add(new() { PropertyName = nameof(NewImageTitle2), DisplayName = Langs.Resources.Caption, Control = ControlEnum.MultilineTextEdit,
                    Category = Langs.Resources.PageProperties });
            }
            if (_visualizationPageForAdd is LCReportVisualizationPage3)
            {
                collection.Add(new() { PropertyName = nameof(NewImageFileName3), DisplayName = Langs.Resources.Image3, Control = ControlEnum.ComboBoxLoadFile,
                    ItemSource = Images, Category = Langs.Resources.PageProperties,
                    Action = new Action(() => SelectImageFile(LCReportVisualizationPage.PageTypes.Visualization3)) });
                collection.Add(new() { PropertyName = nameof(NewImageTitle3), DisplayName = Langs.Resources.Caption, Control = ControlEnum.MultilineTextEdit,
                    Category = Langs.Resources.PageProperties });
            }

            // The preview row is always added last, after whatever image rows the draft type
            // contributed.
            collection.Add(new() { PropertyName = nameof(NewPreviewViewModel), Control = ControlEnum.DocVisualizationPreview,
                DisplayName = Langs.Resources.Preview, Category = Langs.Resources.Preview });
            return collection;
        }
        /// <summary>
        /// The attach view shows exactly the same rows as the standard view.
        /// </summary>
        protected override List<ControlDescription> GetAttachPropertyColl() => GetStandardPropertyColl();

        #region Methods

        /// <summary>
        /// The page type selects which image slot receives the result, not the layout of the page.
        /// A cancelled or failed pick returns an empty name, which leaves that slot as it is.
        /// </summary>
        protected async void SelectImageFile(LCReportVisualizationPage.PageTypes pageType)
        {
            // SelectFile has already copied the file into the visualization folder when needed, so
            // path holds a bare file name or is empty.
            string path = await SelectFile();
            if (string.IsNullOrEmpty(path))
                return;

            switch (pageType)
            {
                case LCReportVisualizationPage.PageTypes.Visualization1:
                    NewImageFileName1 = path;
                    break;
                case LCReportVisualizationPage.PageTypes.Visualization2:
                    NewImageFileName2 = path;
                    break;
                case LCReportVisualizationPage.PageTypes.Visualization3:
                    NewImageFileName3 = path;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows a modal dialog opening in the project's visualization folder, not at
        /// LastOpenedResourcesFolderPath. Unless the dialog returns OK, path stays empty and
        /// OnNewFileSelected turns it into an empty result.
        /// </summary>
        private async Task<string> SelectFile()
        {
            string path = string.Empty;
            var dialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = Langs.Resources.FileDialog_image_filter_visualisation,
                InitialDirectory = LCFileManager.GetVisualizationFolderPath(_projectManager.GetProjectPath())
            };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && dialog.CheckFileExists)
                path = dialog.FileName;

            return await OnNewFileSelected(path);
        }

        /// <summary>
        /// Действия для выбранного нового файла.
        /// </summary>
        /// <param name="path">Путь к файлу.</param>
        /// <returns></returns>
        protected async Task<string> OnNewFileSelected(string path)
        {
            try
            {
                // An empty path also stops here, since File.Exists returns false for an empty
                // string.
                if (!File.Exists(path))
                    return string.Empty;

                string fileName = Path.GetFileName(path);
                var folderPath = Path.GetDirectoryName(path);
                // A path ending in a directory separator yields an empty file name and is
                // rejected.
                if (string.IsNullOrEmpty(fileName))
                    return string.Empty;

                string visualizationFolderPath = LCFileManager.GetVisualizationFolderPath(_projectManager.GetProjectPath());
                // The folder is created first so that the copy below has a target.
                LCFileManager.CreateIfNotExist(visualizationFolderPath, FileAttributes.Directory);
                string newFilePath = Path.Combine(visualizationFolderPath, fileName);
                // A file already inside the visualization folder is used where it is, with no
                // copy; folders whose paths differ only in letter case count as the same.
                if (!visualizationFolderPath.Equals(folderPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Файл с таким именем уже существует.
                    if (File.Exists(newFilePath))
                    {
                        // Диалог разрешения конфликта.
                        var conflictResult = _interactionService.ShowFileConflictDialog(newFilePath);
                        // Item1 is the choice made in the conflict dialog and Item2 the new name
                        // used by Rename; any choice other than Rename or Replace abandons the
                        // pick with an empty result.
                        switch (conflictResult.Item1)
                        {
                            case FileConflictDialogResults.Rename:
                                // The copy is made under the chosen name and that name is
                                // returned, so the slot points at the copy, not at the taken name.
                                newFilePath = Path.Combine(visualizationFolderPath, conflictResult.Item2);
                                fileName = conflictResult.Item2;
                                LCApplication.Instance.RaiseApplicationIsWaiting(true, Langs.Resources.FileCopyProcess);
                                // The copy runs in a task started by Task.Factory.StartNew, and
                                // the method awaits it while the waiting indicator is raised.
                                await Task.Factory.StartNew(() => CopyFile(path, newFilePath, false));
                                break;
                            case FileConflictDialogResults.Replace:
                                LCApplication.Instance.RaiseApplicationIsWaiting(true, Langs.Resources.FileCopyProcess);
                                // Replace overwrites the existing file of the same name in the
                                // visualization folder.
                                await Task.Factory.StartNew(() => CopyFile(path, newFilePath, true));
                                break;
                            default:
                                return string.Empty;
                        }
                    }
                    else
                    {
                        LCApplication.Instance.RaiseApplicationIsWaiting(true, Langs.Resources.FileCopyProcess);
                        await Task.Factory.StartNew(() => CopyFile(path, newFilePath, false));
                    }
                }
                // Records the folder the file came from, not the visualization folder; reached
                // only on success, including the no-copy case.
                LastOpenedResourcesFolderPath = Helper.GetDirectoryName(path);
                return fileName;
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed copy, is shown, logged and turned into an empty
                // result, so the slot keeps its previous value.
                _interactionService.ShowErrorBox(ex.Message, Langs.Resources.Window_Error);
                Logger.Error(ex);
                return string.Empty;
            }
            finally
            {
                // Runs on every exit, including the early returns that never raised the indicator,
                // so the waiting state is always cleared.
                LCApplication.Instance.RaiseApplicationIsWaiting(false, string.Empty);
            }
        }

        /// <summary>
        /// Maps each matching file name to itself for the combo box items; names carry no folder,
        /// matching what OnNewFileSelected stores. Keys cannot clash, because names within one
        /// folder are unique.
        /// </summary>
        protected Dictionary<string, string> GetFilesFromResourceFolderByExtension()
        {
            string visualizationFolderPath = LCFileManager.GetVisualizationFolderPath(_projectManager.GetProjectPath());
            // Creating the folder first keeps Directory.GetFiles from throwing on a new project.
            LCFileManager.CreateIfNotExist(visualizationFolderPath, FileAttributes.Directory);
            var foundFiles = Directory.GetFiles(visualizationFolderPath)
                .Where(x => LCFileManager.FileNameExtensionMatch(x, _fileExtensions)).Select(Path.GetFileName).ToList();
            return foundFiles.ToDictionary(a => a, b => b);
        }

        /// <summary>
        /// Копировать файл.
        /// </summary>
        /// <param name="sourceFileName">Старый путь.</param>
        /// <param name="destFileName">Новый путь.</param>
        /// <param name="overwrite">Заменить при конфликте.</param>
        private void CopyFile(string sourceFileName, string destFileName, bool overwrite)
        {
            // With overwrite false, File.Copy throws IOException when the target exists;
            // OnNewFileSelected catches that and returns an empty name.
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        /// <summary>
        /// Each draft is bound to the current project path; any value outside the three cases falls
        /// back to a one-image page.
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

        /// <summary>
        /// Добавить новую страницу визуализации.
        /// </summary>
        private void AddNewPage()
        {
            // The page gets a new id, this section as parent and, when no title was entered, a
            // generated name before it joins the section.
            _visualizationPageForAdd.Id = _documentationManager.GetNewCurrentId();
            // Parent and id are set before AddPage so that the page is complete when it joins the
            // section.
            _visualizationPageForAdd.Parent = Model;
            if (string.IsNullOrWhiteSpace(_visualizationPageForAdd.Name))
                _visualizationPageForAdd.Name = _documentationManager.GetNewName("Visualization page", Model.Id, null, true);
            // The page enters the model before the history builder records it.
            Model.AddPage(_visualizationPageForAdd);
            // Calls between OpenContainer and CloseContainer are gathered into one history
            // container: the addition of the page and its selection.
            HistoryCommandBuilder.Current.OpenContainer();
            HistoryCommandBuilder.Current.AddDocumentationObjects(new LCObject[] { _visualizationPageForAdd });
            HistoryCommandBuilder.Current.SelectObjects(new LCObject[] { _visualizationPageForAdd }, false);
            HistoryCommandBuilder.Current.CloseContainer(null, true, true);
            // The fields start again on a fresh page of the same layout.
            PageType = _visualizationPageForAdd.PageType;
        }
        #endregion
    }
}
