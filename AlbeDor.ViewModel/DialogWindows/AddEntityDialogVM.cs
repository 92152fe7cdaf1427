/*
 * Drives the add/replace dialog that picks either a luminaire or a 3D object from two child view
 * models and returns the choice as a SaveLoadDto. The static SelectedVMIndex picks the active
 * child (0 for luminaires, 1 for objects), and that decides what CanAdd checks, what DoAdd takes
 * and whose busy flag IsBusy follows. Each child view model is attached once through its property
 * setter, which subscribes to its busy and selection events so the commands are queried again on
 * the UI thread. Adding a luminaire also saves its lamp data to the project path and records it
 * among the recent luminaires.
 */
using AlbeDor.Model;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Utils;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Services.ProjectManager;
using SettingsTypes = AlbeDor.CommonEntities.Enums.SettingsType;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class AddEntityDialogVM : BaseDialogViewModel, IAddEntityDialogVM
    {
        #region - Fields -

        /// <summary>
        /// Static, so every instance shares the chosen tab, and it is still selected the next time
        /// the dialog is created in the same process.
        /// </summary>
        private static int _selectedVMIndex = 0;
        private readonly ISaveLoadSceneObject _saveLoadSceneObject;
        private readonly IProjectManager _projectManager;
        private readonly ISettingsService _settingsService;
        private readonly ApplicationSettings _applicationSettings;
        private readonly Command _addCommand;
        private readonly IInteractionService _interactionService;
        private SaveLoadDto _sceneObjectToAdd;
        private bool _isAddWindow;
        private string _title;
        /// <summary>
        /// Static for the same reason: the option carries over between dialog instances, and its
        /// setter raises no change notification.
        /// </summary>
        private static bool _attachToSurface = true;
        private string _acceptButtonText;
        private IObjectsWindowViewModel _objectsVM;
        private ILuminaryWindowViewModel _luminariesVM;


        #endregion

        #region - Constructors -

        /// <summary>
        /// Конструктор.
        /// </summary>
        public AddEntityDialogVM(ISettingsService settingsService,
                                 ISaveLoadSceneObject saveLoadSceneObject,
                                 IProjectManager projectManager,
                                 IInteractionService interactionService)
        {
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            // A direct cast, so a settings object of another type would throw here; PreviewEnabled
            // and DoAdd read and write this object.
            _applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsTypes.Application);
            _saveLoadSceneObject = saveLoadSceneObject;
            _projectManager = projectManager;
            _interactionService = interactionService;
            Title = Resources.AddEntityDialog_Title;
            _addCommand = new Command(DoAdd, CanAdd);
            RemoveCustomLuminaryCommand = new Command(RemoveCustomLuminary, CanRemoveCustomLuminary);
            RemoveRecentLuminaryCommand = new Command(RemoveRecentLuminary, CanRemoveRecentLuminary);
            // After the add dialog returns, the last item of the custom repository list is
            // selected; when that list is empty, LastOrDefault gives null and the selection is
            // cleared.
            AddCustomLuminaryCommand = new Command(()=>
            {
                _interactionService.ShowAddCustomLuminaryDialog(null);
                LuminariesVM.CustomLuminariesRepositoryVM.SelectedItem = LuminariesVM.CustomLuminariesRepositoryVM.SourceItems.LastOrDefault();
            });


        }

        #endregion

        #region - Properties -

        /// <summary>
        /// Заглушка из-за заморочек с биндингами.
        /// </summary>
        public bool FclVisibility => false;

        public string Title
        {
            get => _title;
            set
            {
                if (value == _title) return;
                _title = value;
                NotifyPropertyChanged(nameof(Title));
            }
        }
        
        public bool AttachToSurface
        {
            get => _attachToSurface;
            set => _attachToSurface = value;
        }

        /// <summary>
        /// Backed by the application settings, and each change is saved at once.
        /// </summary>
        public bool PreviewEnabled
        {
            get => _applicationSettings.Preview3DObjectsEnabled.Value;
            set
            {
                _applicationSettings.Preview3DObjectsEnabled.Value = value;
                _settingsService.Save(SettingsTypes.Application);
                NotifyPropertyChanged(nameof(PreviewEnabled));
            }
        }

        /// <summary>
        /// false switches the title and accept text to the replace wording and true to the add
        /// wording; IsAddWindow itself raises no change notification.
        /// </summary>
        public bool IsAddWindow
        {
            get => _isAddWindow;
            set
            {
                _isAddWindow = value;
                Title = (!_isAddWindow) ? Title = Resources.ContextMenu_Replace : Title = Resources.AddEntityDialog_Title;
                AcceptButtonText = (!_isAddWindow) ? AcceptButtonText = Resources.Replace : AcceptButtonText = Resources.Add;
            }
        }

        public string AcceptButtonText
        {
            get => _acceptButtonText;
            set
            {
                if (value == _acceptButtonText) return;
                _acceptButtonText = value;
                NotifyPropertyChanged(nameof(AcceptButtonText));
            }
        }
        
        public ICommand AddCustomLuminaryCommand { get; set; }
        public Command RemoveCustomLuminaryCommand { get; }
        public Command RemoveRecentLuminaryCommand { get; }
        public ICommand AddCommand => _addCommand;
        
        public IObjectsWindowViewModel ObjectsVM
        {
            get => _objectsVM;
            set
            {
                // Accepts only the first non-null value and ignores later assignments, so the
                // handlers are subscribed once and never moved to another instance.
                if (_objectsVM == null && _objectsVM != value && value != null)
                {
                    _objectsVM = value;
                    _objectsVM.BusyChanged += OnChildBusyChanged;
                    _objectsVM.SelectedObjectChanged += OnSelectedObjectChanged;
                }
            }
        }
        public ILuminaryWindowViewModel LuminariesVM
        {
            get => _luminariesVM;
            set
            {
                // Same one-time attach rule as ObjectsVM.
                if (_luminariesVM == null && _luminariesVM != value && value != null)
                {
                    _luminariesVM = value;
                    _luminariesVM.BusyChanged += OnChildBusyChanged;
                    _luminariesVM.SelectedObjectChanged += OnLuminariesVMSelectedObjectChanged;
                }
            }
        }

        /// <summary>
        /// Changing the tab activates this view model and both children again, then takes IsBusy
        /// from the newly selected child.
        /// </summary>
        public int SelectedVMIndex
        {
            get => _selectedVMIndex;
            set
            {
                if (_selectedVMIndex != value)
                {
                    _selectedVMIndex = value;
                    OnSelectedVMIndexChanged();
                    NotifyPropertyChanged(nameof(SelectedVMIndex));
                }
            }
        }

        public SaveLoadDto SceneObjectToAdd
        {
            get => _sceneObjectToAdd;
            set
            {
                if (_sceneObjectToAdd != value)
                {
                    _sceneObjectToAdd = value;
                    NotifyPropertyChanged(nameof(SceneObjectToAdd));
                }
            }
        }
        #endregion

        #region - ViewModelBase Methods -

        /// <summary>
        /// Вызывается при закрытии окна.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            // Both child view models must be assigned before the dialog is activated or
            // deactivated, because they are used here without null checks.
            ObjectsVM.Deactivate();
            LuminariesVM.Deactivate();
        }

        /// <summary>
        /// Вызывается при открытии окна.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            ObjectsVM.Activate();
            LuminariesVM.Activate();
        }

        private void OnSelectedObjectChanged(object sender, EventArgs e)
        {
            // Handled through the UI dispatcher, so the add command is queried again and the
            // splash screens are closed on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _addCommand.OnCanExecuteChanged();
                HideWaitIndicator();
            });
        }

        private void HideWaitIndicator()
        {
            // Closes every open DevExpress splash screen, not only one that belongs to this
            // dialog.
            DevExpress.Xpf.Core.SplashScreenManager.CloseAll(false);
        }

        private void OnLuminariesVMSelectedObjectChanged(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _addCommand.OnCanExecuteChanged();
                HideWaitIndicator();
                // A luminaire selection change also affects the two remove commands, so they are
                // queried again too.
                RemoveCustomLuminaryCommand.OnCanExecuteChanged();
                RemoveRecentLuminaryCommand.OnCanExecuteChanged();
            });
        }

        #endregion

        #region - AddEntity Methods -

        private bool CanAdd(object obj)
        {
            // Index 0 needs a selected luminaire and 1 a selected object; any other index disables
            // Add.
            return _selectedVMIndex switch
            {
                0 => LuminariesVM.SelectedEntity != null,
                1 => ObjectsVM.SelectedEntity != null,
                _ => false
            };
        }

        private void DoAdd()
        {
            // For any other index the object chosen earlier is kept.
            SceneObjectToAdd = _selectedVMIndex switch
            {
                0 => LuminariesVM.SelectedEntity,
                1 => ObjectsVM.SelectedEntity,
                _ => SceneObjectToAdd
            };
            // Only the first lamp in the chosen object is handled; when there is none, nothing is
            // saved and the recent list is left as it was.
            var lampToAdd = SceneObjectToAdd.SaveLoadObjects.OfType<LCLamp>().FirstOrDefault();
            if (lampToAdd != null)
            {
                string path = _projectManager.GetProjectPath();
                _saveLoadSceneObject.SaveLampsData(new []{lampToAdd}, path);
                // A lamp already listed among the recent luminaires is not added again; a new one
                // goes to the child's recent list and to the front of the settings list.
                if (!_applicationSettings.RecentLuminaries.Contains(lampToAdd.RepositoryItemId))
                {
                    LuminariesVM.AddToRecent(lampToAdd.RepositoryItemId);
                    _applicationSettings.RecentLuminaries.AddToStart(lampToAdd.RepositoryItemId);
                }
            }
            // Marks the dialog as accepted; SceneObjectToAdd holds the result for the caller.
            DialogResult = true;
        }

        private void OnSelectedVMIndexChanged()
        {
            Activate();
            CheckBusyState();
        }

        private void OnChildBusyChanged(object sender, EventArgs e)
        {
            CheckBusyState();
        }

        private void CheckBusyState()
        {
            // The dialog is busy exactly when the selected child is; any other index is never
            // busy.
            IsBusy = _selectedVMIndex switch
            {
                0 => LuminariesVM.IsBusy,
                1 => ObjectsVM.IsBusy,
                _ => false
            };
        }

        private void RemoveCustomLuminary()
        {
            var answer = _interactionService.ShowWarningBox(Resources.RemoveConfirmation, Resources.ApplicationName,
                MessageWindowButtons.YesNo);
            // Any answer other than No goes on with the removal.
            if (answer == MessageWindowResult.No) return;

            // ToList copies the selection before the loop, so changes to SelectedItems made inside
            // the loop do not affect which items are removed.
            foreach (var item in LuminariesVM.CustomLuminariesRepositoryVM.SelectedItems.ToList())
            {
                LuminariesVM.CustomLuminariesRepositoryVM.SelectedItem = null;
                LCApplication.Instance.UserRepositoryManager.DeleteRepositoryItem(item.Model);
            }

            // The repository is saved once, after all deletions.
            LCApplication.Instance.UserRepositoryManager.Save();
        }

        private bool CanRemoveCustomLuminary(object sender)
        {
            return LuminariesVM.CustomLuminariesRepositoryVM.SelectedItem != null;
        }

        private void RemoveRecentLuminary()
        {
            var answer = _interactionService.ShowWarningBox(Resources.RemoveConfirmation, Resources.ApplicationName, MessageWindowButtons.YesNo);
            if (answer == MessageWindowResult.No) return;

            foreach (var item in LuminariesVM.RecentRepositoryVM.SelectedItems.ToList())
            {
                LuminariesVM.RecentRepositoryVM.SelectedItem = null;
                LuminariesVM.RecentRepositoryVM.DeleteFromRecent(item.Model);
            }

            // The source items are reloaded after the deletions so the recent list shows them, and
            // then the repository is saved.
            LuminariesVM.RecentRepositoryVM.ReloadSourceItems();
            LCApplication.Instance.UserRepositoryManager.Save();
        }

        private bool CanRemoveRecentLuminary(object sender)
        {
            return LuminariesVM.RecentRepositoryVM.SelectedItem != null;
        }
        #endregion

    }
}
