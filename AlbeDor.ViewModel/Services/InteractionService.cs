/*
 * Finds the window for each dialog view model and shows it over the main window, either modally or
 * modelessly. It also shows message boxes, toast notifications, and WinForms file and folder
 * pickers. At construction it resolves every IWindow once and maps each window name to the
 * view-model type from its DialogOfAttribute; it also keeps the window named "MainWindow" as the
 * owner of all dialogs and as the source of the notification service. Most Show methods build or
 * resolve a view model and pass it to the modal ShowDialog, which blocks until the window closes.
 * They then read DialogResult and result properties back from that same view model. Message boxes
 * and notifications run through the application dispatcher so that they reach the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.Model.VideoMaker;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.DialogWindows.ExportWindow;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.DialogWindows.Updating;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Exceptions;
using AlbeDor.ViewModel.Notifications;
using AlbeDor.ViewModel.Render;
using AlbeDor.Model.Utils;
using AlbeDor.CommonEntities.Cache;
using FileDialog = System.Windows.Forms.FileDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using NLog;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.ViewModel.DialogWindows.ChangeEffect;
using AlbeDor.ViewModel.Blocks;

namespace AlbeDor.ViewModel.Services
{
    public class InteractionService : IInteractionService
    {
        #region [Private Fields]

        private readonly ISettingsService _settingsService;
        private readonly ISelection _selection;
        private readonly ScenarioManager _scenarioManager;
        private readonly IVideoMaker _videoMaker;
        private readonly IColorsMap _colorsMap;
        private readonly IProjectManager _projectManager;
        
        private readonly IMessageWindow _messageWindow;
        /// <summary>
        /// Maps the view-model type named in a window's DialogOfAttribute to that window's
        /// WindowName. It is filled only in the constructor. Lookups use the exact runtime type, so
        /// a derived view model without its own attribute entry finds no window.
        /// </summary>
        private readonly Dictionary<Type, string> _viewByViewModelType;
        private readonly IEntityResolver _entityResolver;
        private readonly INotificationService _notificationService;
        private readonly IUpdatingService _updatingService;

        /// <summary>
        /// Guards ShowLicenseChangedWindow so that only one license-changed window is queued or
        /// open at a time. It is set before the window is queued and cleared after the window
        /// closes.
        /// </summary>
        private bool _isLicenseChangedMessageOnDisplay;
        #endregion

        /// <summary>
        /// Owner passed to every window shown here, and the window closed by CloseApplication. It
        /// is set only when a resolved window is named "MainWindow"; if several windows carry that
        /// name, the last one resolved is kept.
        /// </summary>
        private readonly IWindow _mainWindow;
        public InteractionService(IMessageWindow messageWindow, IEntityResolver entityResolver, ISettingsService settingsService,
            ScenarioManager scenarioManager, ISelection selection, IVideoMaker videoMaker, IColorsMap colorsMap, IProjectManager projectManager, 
            IUpdatingService updatingService)
        {
            _messageWindow = messageWindow ?? throw new ArgumentNullException(nameof(messageWindow));
            _entityResolver = entityResolver ?? throw new ArgumentNullException(nameof(entityResolver));
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _scenarioManager = scenarioManager ?? throw new ArgumentNullException(nameof(scenarioManager));
            _videoMaker = videoMaker ?? throw new ArgumentNullException(nameof(videoMaker));
            _colorsMap = colorsMap ?? throw new ArgumentNullException(nameof(colorsMap));
            _projectManager = projectManager ?? throw new ArgumentNullException(nameof(projectManager));
            _updatingService = updatingService ?? throw new ArgumentNullException(nameof(updatingService));

            _viewByViewModelType = new Dictionary<Type, string>();
            // Each window is resolved here only to read its class attribute and its name. The
            // window actually shown later is resolved again by name in GetView.
            foreach (var view in _entityResolver.ResolveMany<IWindow>())
            {
                var viewAttribute = view.GetType().GetTypeInfo().GetCustomAttribute(typeof(DialogOfAttribute));
                if (viewAttribute is not null)
                {
                    // Dictionary.Add throws when two windows declare the same view-model type, so
                    // a duplicate mapping makes construction fail rather than silently picking one
                    // window.
                    _viewByViewModelType.Add(((DialogOfAttribute)viewAttribute).ViewModelType!, view.WindowName);
                }
                // string.Equals here is an ordinal, case-sensitive comparison, so only the exact
                // name "MainWindow" matches.
                if (view.WindowName.Equals("MainWindow"))
                {
                    _mainWindow = view;
                    _notificationService = _mainWindow.GetNotificationService();
                }
            }
        }
        public IWindow GetMainWindow()
        {
            return _mainWindow;
        }
        public void ShowMessageBox(string message)
        {
            // Dispatcher.Invoke runs the delegate synchronously on the UI thread. A caller on a
            // worker thread therefore waits until the message window has been closed.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _messageWindow.Show(message, Resources.ApplicationName, MessageWindowButtons.OK);
            });
        }
        public void ShowMessageBox(string message, string caption)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _messageWindow.Show(message, caption, MessageWindowButtons.OK);
            });
        }
        public MessageWindowResult ShowMessageBox(string message, string caption, MessageWindowButtons button)
        {
            // Starts as None so a defined value is returned. Because Invoke is synchronous, the
            // lambda has already stored the user's choice in this captured variable by the time of
            // the return.
            var result = MessageWindowResult.None;

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                result = _messageWindow.Show(message, caption, button);
            });

            return result;
        }
        public MessageWindowResult ShowMessageBox(string message, string caption, MessageWindowButtons button, MessageWindowIcons icon)
        {
            var result = MessageWindowResult.None;

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                result = _messageWindow.Show(message, caption, button, icon);
            });

            return result;
        }
        /// <summary>
        /// Returns CurrentDateTime whatever DialogResult is, so closing the calendar without
        /// confirming still returns the view model's current value, which starts as the date passed
        /// in.
        /// </summary>
        public DateTime ShowCalendar(DateTime dateTime)
        {
            var calendarVM = new CalendarWindowVM(dateTime);
            ShowDialog(calendarVM);
            return calendarVM.CurrentDateTime;
        }
        /// <summary>
        /// Core modal path used by most methods here: it finds the window by the view model's
        /// runtime type, binds the view model, sets the main window as owner, and blocks until the
        /// window closes.
        /// </summary>
        public void ShowDialog(BaseDialogViewModel viewModel)
        {
            var view = GetView(viewModel.GetType());
            // With no mapped or resolvable window, the method only logs an error and returns.
            // DialogResult then keeps its prior value, and callers that check it treat the dialog
            // as not confirmed unless it was already true.
            if (view is null)
            {
                LogManager.GetCurrentClassLogger().Error($"View for {viewModel} not found");
                return;
            }

            // The data context is assigned before the window is shown so that its bindings read
            // from this view model from the start.
            view.SetDataContext(viewModel);
            view.SetOwner(_mainWindow);
            view.ShowDialog();
        }
        /// <summary>
        /// Modeless counterpart of ShowDialog: the window is shown owned by the main window and
        /// the call returns at once.
        /// </summary>
        public void ShowWindow(BaseViewModel<object> viewModel)
        {
            var view = GetView(viewModel.GetType());
            if (view is null)
            {
                LogManager.GetCurrentClassLogger().Error($"View for {viewModel} not found");
                return;
            }

            view.SetDataContext(viewModel);
            view.SetOwner(_mainWindow);
            // Show returns immediately, so nothing here reads a result from the view model after
            // the window closes.
            view.Show();
        }
        /// <summary>
        /// Runs the action only when DialogResult is true; a null or false result skips it, and a
        /// null action is ignored.
        /// </summary>
        public void ShowDialog(BaseDialogViewModel viewModel, Action action)
        {
            ShowDialog(viewModel);

            if (viewModel.DialogResult is not null)
            {
                if ((bool)viewModel.DialogResult)
                {
                    if (action is not null)
                    {
                        action();
                    }
                }
            }
        }
        /// <summary>
        /// Splits the outcome three ways. If DialogResult is true and okAction is set, only
        /// okAction runs. Otherwise cancelAction runs when set, and that includes the case of a
        /// confirmed dialog whose okAction is null. For example, ShowAddClusterDialog passes both
        /// callbacks, and closing its dialog with a false result calls its cancelAction.
        /// </summary>
        private void ShowDialog(BaseDialogViewModel viewModel, Action okAction, Action cancelAction)
        {
            ShowDialog(viewModel);

            if (viewModel.DialogResult is not null)
            {
                if ((bool)viewModel.DialogResult)
                {
                    if (okAction is not null)
                    {
                        okAction();
                        return;
                    }
                }
            }
            
            // Reached when DialogResult is null or false, or when it is true but okAction was
            // null.
            if (cancelAction is not null)
            {
                cancelAction();
            }
        }
        /// <summary>
        /// Same dispatcher pattern as ShowMessageBox, with the warning icon fixed. The result stays
        /// None unless the message window returns another value.
        /// </summary>
        public MessageWindowResult ShowWarningBox(string message, string caption, MessageWindowButtons button)
        {
            var result = MessageWindowResult.None;

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                result = _messageWindow.Show(message, caption, button, MessageWindowIcons.Warning);
            });

            return result;
        }
        /// <summary>
        /// Blocks the caller until the error box closes, because Invoke waits for the UI thread.
        /// </summary>
        public void ShowErrorBox(string message, string caption)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _messageWindow.Show(message, caption, MessageWindowButtons.OK, MessageWindowIcons.Error);
            });
        }
        public void ShowInformationBox(string message, string caption)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _messageWindow.Show(message, caption, MessageWindowButtons.OK, MessageWindowIcons.Information);
            });
        }
        public MessageWindowResult ShowInformationBox(string message, string caption, MessageWindowButtons buttons)
        {
            var result = MessageWindowResult.None;

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                result = _messageWindow.Show(message, caption, buttons, MessageWindowIcons.Information);
            });

            return result;
        }
        /// <summary>
        /// The null check runs before any view model is created, so a null collection throws
        /// without opening a window.
        /// </summary>
        public void ShowHotkeysWindow(IEnumerable<HotKeyAccordance> hotKeysItems)
        {
            if (hotKeysItems is null)
            {
                throw new ArgumentNullException(nameof(hotKeysItems));
            }

            var hotKeysViewModel = new HotKeysViewModel { HotKeyItems = hotKeysItems };
            ShowDialog(hotKeysViewModel);
        }
        public void ShowControlGuideWindow()
        {
            // Assumes GetSettings returns an ApplicationSettings instance for
            // SettingsType.Application. The ! only silences the compiler, and a different runtime
            // type makes the cast throw InvalidCastException.
            var controlsGuideWindowViewModel = new ControlsGuideWindowViewModel((ApplicationSettings)_settingsService.GetSettings(SettingsType.Application)!);
            ShowDialog(controlsGuideWindowViewModel);
        }
        /// <summary>
        /// Returns the edited name only on a true DialogResult; otherwise it returns currentName
        /// unchanged, so callers detect a rename by comparing the two.
        /// </summary>
        public string ShowRenameDialog(string currentName, string caption)
        {
            var renameDialog = new RenameDialogVM
            {
                Name = currentName,
                Caption = caption
            };

            ShowDialog(renameDialog);
            if (renameDialog.DialogResult is not null)
            {
                if ((bool)renameDialog.DialogResult)
                {
                    return renameDialog.Name;
                }
            }

            return currentName;
        }
        /// <summary>
        /// DmxSizeEditable is false when the universe id already exists in the addressing manager,
        /// so the dialog then opens with the size locked. On confirmation the caller receives the
        /// view model itself to read the entered values; otherwise it receives null.
        /// </summary>
        public AddUniverseVM? ShowAddUniverseDialog(IAddressingManager addressingManager, int universeId, DmxSizeTypes dmxSizeType = DmxSizeTypes.Dmx512)
        {
            var addUniverseDialog = new AddUniverseVM(addressingManager, this)
            {
                DmxSize = dmxSizeType,
                UId = universeId,
                DmxSizeEditable = !addressingManager.UniverseUidExists(universeId)
            };
            ShowDialog(addUniverseDialog);
            if (addUniverseDialog.DialogResult is not null)
            {
                if ((bool)addUniverseDialog.DialogResult)
                {
                    return addUniverseDialog;
                }
            }

            return null;
        }
        public AddAddressDeviceVM? ShowAddAddressDevice()
        {
            // The dialog opens prefilled with a 512-channel DMX size and two ports. The confirmed
            // view model is returned so the caller can read what was entered, and null means it
            // was not confirmed.
            var addAddressDeviceDialog = new AddAddressDeviceVM {IpAddress = "192.168.0.1", DmxSize = DmxSizeTypes.Dmx512, PortsCount = 2};

            ShowDialog(addAddressDeviceDialog);

            if (addAddressDeviceDialog.DialogResult is not null)
                if ((bool)addAddressDeviceDialog.DialogResult)
                    return addAddressDeviceDialog;

            return null;
        }
        public Tuple<FileConflictDialogResults, string> ShowFileConflictDialog(string filePath)
        {
            // The tuple is built from the view model whatever DialogResult is, so the conflict
            // choice and the new file name are whatever the dialog left in those properties.
            var fileConflictDialogVM = new FileConflictDialogVM() { FilePath = filePath };
            ShowDialog(fileConflictDialogVM);

            return new Tuple<FileConflictDialogResults, string>(fileConflictDialogVM.FileConflictDialogResult, fileConflictDialogVM.NewFileNameWithExtension);
        }
        public string ShowNewOpenFileDialog(string filter, string lastPath)
        {
            using var ofd = new OpenFileDialog();
            ofd.Filter = filter;
            // Falls back to the user's Documents folder when lastPath is not an existing
            // directory, including when it is empty.
            ofd.InitialDirectory = Directory.Exists(lastPath) ? lastPath : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return string.Empty;

            var filePath = ofd.FileName;

            // Returns an empty string both on cancel and when the chosen file no longer exists, so
            // callers only need to test for empty.
            return File.Exists(filePath) ? filePath : string.Empty;
        }
        /// <summary>
        /// Because the method is async void, callers cannot await the save. With saveAsync true,
        /// control returns to the caller once SaveProject has been started on a worker thread.
        /// </summary>
        public async void ShowNewSaveWindow(bool saveAsync)
        {
            var settings = (ApplicationSettings)_settingsService.GetSettings(SettingsType.Application)!;
            using var sfd = new SaveFileDialog();
            
            sfd.Filter = Resources.FileDialog_project_filter;
            sfd.RestoreDirectory = false;
            sfd.Title = Resources.SaveAs;
            var dirPath = Path.GetDirectoryName(_projectManager.ProjectPath);
            // When ProjectPath is an existing directory, the dialog opens in its parent folder
            // with the project name prefilled; otherwise it opens in the projects folder from the
            // application settings.
            if (Directory.Exists(_projectManager.ProjectPath))
            {
                sfd.InitialDirectory = dirPath;
                sfd.FileName = _projectManager.ProjectName;
            }
            else
            {
                sfd.InitialDirectory = settings.ProjectsFolderPath;
            }
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // Choosing the current project's own file stops the save. For example, with
            // ProjectPath C:\P\Demo and ProjectName Demo, dirPath is C:\P, so picking
            // C:\P\Demo.lcdz returns without saving.
            if (sfd.FileName == Path.Combine(dirPath ?? string.Empty, _projectManager.ProjectName + ".lcdz" ))
            {
                return;
            }

            var projectName = Path.GetFileNameWithoutExtension(sfd.FileName);
            if (string.IsNullOrEmpty(projectName))
            {
                return;
            }

            var projectPath = Path.GetDirectoryName(sfd.FileName);
            if (string.IsNullOrEmpty(projectPath))
            {
                return;
            }

            // The project is saved into a folder named after the chosen file. For example, picking
            // C:\Work\Show.lcdz gives projectFolderPath C:\Work\Show and projectName Show.
            var projectFolderPath = Path.Combine(Path.GetDirectoryName(sfd.FileName)!, projectName);

            if (saveAsync)
            {
                // StartNew runs SaveProject on a thread-pool thread. The await resumes on the
                // captured context once the save finishes.
                await Task.Factory.StartNew(() =>
                {
                   _projectManager.SaveProject(projectFolderPath, projectName);
                });
            }
            else
            {
                _projectManager.SaveProject(projectFolderPath, projectName);
            }

        }
        /// <summary>
        /// The resolved view model must also derive from BaseDialogViewModel, or the custom
        /// exception is thrown before anything is shown. IsAddWindow true selects add mode;
        /// ShowReplaceToDialog uses the same interface with false.
        /// </summary>
        public void ShowAddEntityDialog(Action<SaveLoadDto, bool> addAction)
        {
            var viewModel = _entityResolver.Resolve<IAddEntityDialogVM>();
            viewModel.IsAddWindow = true;
            
            if (viewModel is not BaseDialogViewModel baseDialogViewModel)
                throw new BaseDialogViewModeIsNotImplementedException(viewModel.GetType());
            
            // addAction receives the scene object and the attach-to-surface flag only after a
            // confirmed dialog.
            ShowDialog(baseDialogViewModel, () =>
            {
                addAction(viewModel.SceneObjectToAdd, viewModel.AttachToSurface);
            });
        }

        /// <summary>
        /// A model file is picked first, and only an existing file leads to the import dialog.
        /// </summary>
        public void ShowImportObjectDialog(Action<SaveLoadDto, bool> addAction)
        {
            var viewModel = _entityResolver.Resolve<IImportModelDialogVM>();

            if (viewModel is not BaseDialogViewModel baseDialogViewModel)
                throw new BaseDialogViewModeIsNotImplementedException(viewModel.GetType());

            var path = string.Empty;
            using var openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "All supported|*.fbx;*.obj;*.3ds;*.ifc;*.gltf;*.glb";

            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                path = openFileDialog.FileName;
            }

            // On cancel, path stays empty and File.Exists returns false for it, so the method
            // returns before the import dialog is shown.
            if (!File.Exists(path))
                return;

            viewModel.FilePath = path;
            // The full file path also serves as the dialog title.
            viewModel.Title = path;



            ShowDialog(baseDialogViewModel, () =>
            {
                addAction(viewModel.SceneObjectToAdd, viewModel.AttachToSurface);
            });

        }
        public void ShowAddCustomLuminaryDialog(string iesFilePath)
        {
            var viewModel = _entityResolver.Resolve<CustomLuminaryDialogVM>();

            viewModel.SetIesFilePath(iesFilePath);
            // The attach-to-surface option is hidden when no IES file path is given and shown
            // otherwise.
            viewModel.AttachToSurfaceVisibility = string.IsNullOrEmpty(iesFilePath) ? Visibility.Collapsed : Visibility.Visible;
            ShowDialog(viewModel);
        }
        public void ShowReplaceToDialog(Action<SaveLoadDto> addAction)
        {
            var viewModel = _entityResolver.Resolve<IAddEntityDialogVM>();
            // Replace mode: the same add-entity view model opens with IsAddWindow false, and on
            // confirmation only the scene object is passed on, without the attach flag.
            viewModel.IsAddWindow = false;

            if (viewModel is not BaseDialogViewModel baseDialogViewModel)
                throw new BaseDialogViewModeIsNotImplementedException(viewModel.GetType());

            ShowDialog(baseDialogViewModel, () =>
            {
                addAction(viewModel.SceneObjectToAdd);
            });
        }

        public void ShowAboutWindow()
        {
            var aboutWindow = new AboutWindowViewModel
            {
                LicensedDmxCount = 0,
                BackgroundImage = new Uri("pack://application:,,,/AlbeDor.UI.Desktop.WPF;component/Views/Splash/splash_2_4.png", UriKind.Absolute)
            };
            ShowDialog(aboutWindow);
        }
        public void ShowUpdateWindow()
        {
            var viewModel = new UpdatingDialogViewModel(_updatingService, this, _projectManager);
            // The empty ok action means a confirmed update dialog triggers nothing further here.
            ShowDialog(viewModel, () => { });
        }
        public void ShowExportLightControlDialog()
        {
            // A project id of Guid.Empty is taken to mean the project has not been saved yet, so
            // an error notification is shown instead of the export dialog.
            if (_projectManager.CurrentProject.ProjectId != Guid.Empty)
            {
                var viewModel = _entityResolver.Resolve<ExportToLightControlDialogViewModel>();
                ShowDialog(viewModel);
            }
            else
            {
                ShowNotification(Resources.ApplicationName, Resources.ProjectNeedSave, () => { }, NotificationType.Error);
            }
        }

        public void ShowProjectInfo(Action okAction)
        {
            // Does nothing when there is no current project or the resolver returns no view model.
            if (_projectManager.CurrentProject is not null)
            {
                var viewModel = _entityResolver.Resolve<ProjectInfoDialogVM>();
                if (viewModel is not null)
                {
                    ShowDialog(viewModel, okAction);
                }
            }
        }

        public void ShowRenderVideoWindow()
        {
            var viewResolver = _entityResolver.Resolve<RenderVideoDialogVM>();
            ShowDialog(viewResolver);
        }

        public void CloseApplication()
        {
            // Closing the main window is the only step here; whatever follows depends on how that
            // window handles closing.
            _mainWindow.Close();
        }

        public void ShowScenariosDialog(Action<Tuple<IEnumerable<string>, IEnumerable<string>>> addAction)
        {
            var viewModel = _entityResolver.Resolve<IScenariosDialogVM>();

            if (viewModel is not BaseDialogViewModel baseDialogViewModel)
                throw new BaseDialogViewModeIsNotImplementedException(viewModel.GetType());

            ShowDialog(baseDialogViewModel, () =>
            {
                addAction(viewModel.NewOldEnabledScenarios);
            });
        }
        public string ShowListDialog(List<string> listItems, string caption)
        {
            // The returned item comes from the view model's SelectedItem on confirmation;
            // otherwise an empty string is returned.
            var viewModel = new ListDialogVM(listItems, caption);

            ShowDialog(viewModel);
            if (viewModel.DialogResult is not null)
            {
                if ((bool)viewModel.DialogResult)
                {
                    return viewModel.SelectedItem;
                }
            }
            return string.Empty;
        }
        public string ShowScheduleListDialog(List<string> listItems, string directoryPath)
        {
            // Scheduler settings are cast from GetSettings the same way as the application
            // settings above. A ScheduleManager is resolved on every call.
            var viewModel = new SchedulerListDialogVM(listItems, directoryPath, (SchedulerSettings)_settingsService.GetSettings(SettingsType.Scheduler)!, _entityResolver.Resolve<ScheduleManager>(), this, _settingsService);
            ShowDialog(viewModel);

            if (viewModel.DialogResult is not null)
            {
                if ((bool)viewModel.DialogResult)
                {
                    // A confirmed dialog with nothing selected also yields an empty string, the
                    // same as a cancel.
                    if (viewModel.SelectedItem is not null)
                    {
                        return viewModel.SelectedItem.Value;
                    }

                    return string.Empty;
                }
            }
            
            return string.Empty;
        }
        public void ShowControlSettings(bool isModbusAndRemoteControlSettingsEnabled)
        {
            var controlSettingsDialogVM = new ControlSettingsDialogVM(_settingsService, isModbusAndRemoteControlSettingsEnabled);
            ShowDialog(controlSettingsDialogVM);
        }
        public void ShowSetColorDialog(CompositeColor compositeColor, bool displayWhiteComponent, bool displayAmberComponent, Action<CompositeColor> okAction)
        {
            var viewModel = new SetColorDialogVM(compositeColor, _selection.Lamps, displayWhiteComponent, displayAmberComponent, _settingsService, this);
            // default here is a null cancel action, so only confirmation does anything: okAction
            // then receives the selected color.
            ShowDialog(viewModel, ()=>okAction(viewModel.SelectedColor), default);
        }
        public void ShowSetColorToLampDevicesDialog(CompositeColor compositeColor, bool displayWhiteComponent, bool displayAmberComponent, IAddressingManager addressingManager)
        {
            var viewModel = new SetColorToDeviceDialogVM(compositeColor, _selection.Lamps, displayWhiteComponent, displayAmberComponent, _settingsService, this, _colorsMap, addressingManager);
            // Both callbacks are null, so the dialog result is not acted on here. Unsubscribe is
            // called once the dialog closes, whatever its result.
            ShowDialog(viewModel, null, null);
            viewModel.Unsubscribe();
        }
        public void ShowSetColorToDevicesDialog(IAddressingManager addressingManager)
        {

            SetColorToDeviceDialogVM viewModel;
            // The selection is checked in a fixed order: groups, then devices, then ports. Only
            // the first kind present is used. For example, a selection of one group and two
            // devices opens the dialog for the group alone. With none of the three kinds, an empty
            // port list is passed.
            var addresses = addressingManager.SelectedAddressDevices.OfType<LCAddressDeviceGroup>().ToList();
            if (addresses.Any())
            {
                viewModel =new SetColorToDeviceDialogVM(CompositeColor.WhiteColor, addresses, true, true,
                _settingsService, this, _colorsMap, addressingManager);
            }
            else
            {
                var devices = addressingManager.SelectedAddressDevices.OfType<LCAddressDevice>().ToList();
                if (devices.Any())
                {
                    viewModel = new SetColorToDeviceDialogVM(CompositeColor.WhiteColor, devices,
                    true, true, _settingsService, this, _colorsMap, addressingManager);
                }
                else
                { 
                    var ports = addressingManager.SelectedAddressDevices.OfType<LCAddressDevicePort>().ToList();
                    viewModel = new SetColorToDeviceDialogVM(CompositeColor.WhiteColor, ports,
                        true, true, _settingsService, this, _colorsMap, addressingManager);
                }
            }

            ShowDialog(viewModel, null, null);
            viewModel.Unsubscribe();
        }
        public void ShowAddClusterDialog(string name, Vector3 step, Vector3 minStep, Vector3 interval, bool isCopyAvailable, bool isCartesianClusterAvailable, bool isRadialClusterAvailable, ManipulationTypes gizmoManipulationType, Action<AddClusterDialogVM> okAction, Action cancelAction)
        {
            var viewModel = new AddClusterDialogVM(name, step, minStep, interval, isCopyAvailable, isCartesianClusterAvailable, isRadialClusterAvailable, gizmoManipulationType);
            // okAction receives the whole view model, so the caller reads every entered cluster
            // value from it; cancelAction runs on any other outcome.
            ShowDialog(viewModel, ()=>okAction(viewModel), cancelAction);
        }
        /// <summary>
        /// Returns null when the exact view-model type has no mapped window name.
        /// </summary>
        private IWindow? GetView(Type viewModelType)
        {
            if (!_viewByViewModelType.TryGetValue(viewModelType, out var viewName))
            {
                return null;
            }

            return GetView(viewName);
        }
        public IWindow? GetView(string viewName)
        {
            // Resolves the window list on every call and returns the first window whose WindowName
            // matches exactly, or null when none matches.
            return _entityResolver.ResolveMany<IWindow>().FirstOrDefault(x => x.WindowName.Equals(viewName));
        }
        private void ShowDialog(string viewName)
        {
            var view = GetView(viewName);

            view!.SetOwner(_mainWindow);
            view.ShowDialog();
        }

        public void ShowErrorReportWindow()
        {
            var viewModel = new ErrorReportDialogVM();
            ShowDialog(viewModel);
        }
        /// <summary>
        /// Shows a toast through the main window's notification service. onClick runs only if the
        /// user activates the toast.
        /// </summary>
        public async void ShowNotification(string title, string body, Action onClick,  NotificationType notificationType)
        {
           
            var content = new NotificationContent()
            {
                Title = title,
                Message = body,
                Type = notificationType
            };
            
            // Defaults to UserCanceled, so onClick does not run unless the notification reports
            // Activated.
            var result = NotificationResult.UserCanceled;
            // Invoke runs the async lambda on the UI thread and returns its Task. The continuation
            // runs after that Task completes, by which time result holds the notification's
            // outcome.
            System.Windows.Application.Current.Dispatcher.Invoke<Task<NotificationResult>>(async () => result = await _notificationService.CreateCustomNotification(content).ShowAsync())
                .ContinueWith((t) =>
                {
                    if (result == NotificationResult.Activated)
                    {
                        onClick?.Invoke();
                    }
                });
        }
        /// <summary>
        /// The action receives the selected folder path only when the user confirms the folder
        /// browser.
        /// </summary>
        public void ShowSelectFolderDialog(Action<string> action)
        {
            using var folderDialog = new FolderBrowserDialog();
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                action(folderDialog.SelectedPath);
            }
        }
        
        /// <summary>
        /// ext is used directly as the Filter string, so it must be in filter syntax such as
        /// "Label|*.ext". The initial folder and the file name both come from pathToExport.
        /// </summary>
        public void ShowSelectSaveFileDialog(string title, string ext, string pathToExport, Action<string> okAction)
        {
            using var saveFileDialog = new SaveFileDialog();
            
            saveFileDialog.Filter = ext;
            
            saveFileDialog.InitialDirectory = Path.GetDirectoryName(pathToExport);
            saveFileDialog.RestoreDirectory = false;
            saveFileDialog.Title = title;
            saveFileDialog.FileName = Path.GetFileName(pathToExport);
            // With OverwritePrompt off, picking an existing file is not confirmed here; okAction
            // receives the chosen path in either case.
            saveFileDialog.OverwritePrompt = false;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                okAction(saveFileDialog.FileName);
            }
        }
        public void ShowSetMaterialDialog(LCMaterial material, Action<LCMaterial> okAction)
        {
            var viewModel = new SetMaterialDialogVM(material, this, _settingsService);
            // On confirmation okAction receives the material built by GetNewMaterial; the null
            // cancel action means nothing runs otherwise.
            ShowDialog(viewModel,()=>okAction(viewModel.GetNewMaterial()), default);
        }
        public void ShowLicensingWindow(string request, int licensedDmxCount, Action<string, string> okAction)
        {
            var viewModel = new LicensingWindowVM(request, licensedDmxCount);
            // On confirmation okAction receives the request and response strings as they stand in
            // the view model after editing.
            ShowDialog(viewModel, ()=> okAction(viewModel.RequestString, viewModel.ResponseString));
        }
        public void ShowLicenseChangedWindow(Action onUpdate)
        {
            // A second call while the window is queued or open returns at once, so repeated
            // license changes produce only one window.
            if (_isLicenseChangedMessageOnDisplay) return;
            _isLicenseChangedMessageOnDisplay = true;

            // BeginInvoke queues the work at Background priority and returns at once, so the
            // window opens after more urgent dispatcher work. The caller is never blocked.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                var licenseKeyChangedWindow = new LicenseKeyChangedWindowVM();
                ShowDialog(licenseKeyChangedWindow);
                if (licenseKeyChangedWindow.DialogResult is not null)
                {
                    if ((bool)licenseKeyChangedWindow.DialogResult)
                    {
                        onUpdate();
                    }
                }
                // Cleared after the window closes, whatever the result, so a later license change
                // can show the window again.
                _isLicenseChangedMessageOnDisplay = false;
            }));
        }
        public bool ShowSchedulerDateDialog(ScheduleItemVM itemVM)
        {
            // The dialog is built from the schedule item, the current project's info and the
            // scenario manager.
            var viewModel = new SchedulerDateDialogVM(itemVM, _projectManager.CurrentProject.ProjectInfo, _scenarioManager);
            ShowDialog(viewModel);

            if (viewModel.DialogResult is not null)
            {
                if ((bool)viewModel.DialogResult)
                {
                    // On confirmation every schedule field is copied back into itemVM and true is
                    // returned; otherwise itemVM is left untouched and false is returned.
                    // TimeOfDay keeps only the clock part, so 14:30 on any date becomes 14:30:00.
                    itemVM.SpecifiedDateTimes = viewModel.SelectedDates.ToList();
                    itemVM.SelectedWeekDays = viewModel.SelectedWeekDays;
                    itemVM.IsLooped = viewModel.Repeat;
                    itemVM.Time = viewModel.Time.TimeOfDay;
                    itemVM.TimeType = viewModel.TimeType;
                    itemVM.Minutes = viewModel.Minutes;
                    itemVM.TimeFinish = viewModel.FinishTime.TimeOfDay;
                    itemVM.MinutesFinish = viewModel.FinishMinutes;
                    itemVM.IsFinishEnabled = viewModel.IsFinish;
                    itemVM.FinishTimeType = viewModel.FinishTimeType;
                    itemVM.DimmingLevel = viewModel.DimmingLevel;
                    return true;
                }
            }

            return false;
        }

        public void ShowChangeEffectType(IPlayingEntity effect, Action<Effect> okAction)
        {
            var viewModel = _entityResolver.Resolve<ChangeEffectViewModel>();

            // ShowDialog already runs this lambda only on a true DialogResult, so okAction
            // receives SelectedEffect only when the effect dialog is confirmed.
            ShowDialog(viewModel, () =>
            {
                if (viewModel.DialogResult is not null)
                {
                    if ((bool)viewModel.DialogResult)
                    {
                        okAction(viewModel.SelectedEffect);
                    }
                }
            });
        }
    }
}
