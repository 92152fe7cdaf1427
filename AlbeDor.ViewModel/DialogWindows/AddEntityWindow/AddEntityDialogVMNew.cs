/*
 * Drives the dialog that adds a new scene entity or replaces an existing one, using one of two
 * sources chosen by SelectedVMIndex: 0 uses the resolved category view models together with
 * LuminaryViewModel, and 1 uses the injected ObjectsVM. Selection events from the categories and
 * from ObjectsVM refresh AddCommand. Busy events from the children update IsBusy and show or hide
 * a DevExpress wait indicator. On accept, DoAdd publishes the chosen SaveLoadDto through
 * SceneObjectToAdd, records any lamp it contains in the project and in the recent-luminaries list,
 * and closes with DialogResult true. ObjectsVM must be assigned before Activate, Deactivate, a
 * mode switch, or CanAdd in mode 1 runs.
 */
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Core;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Utils;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories;
using AlbeDor.ViewModel.Services;
using AlbeDor.UI.Strings;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.ViewModel.Controls;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow
{
    public class AddEntityDialogVMNew : BaseDialogViewModel, IAddEntityDialogVM
    {
        //for attach to surface function
        static bool _attachToSurface = true;
        /// <summary>
        /// Static like _attachToSurface, so the category and mode choices are shared by every
        /// instance in the process and a new dialog reopens where the last one left off.
        /// </summary>
        static int selectedCategoryIndex = 0;
        static int _selectedVMIndex = 0;//0-standard 1-custom
        private readonly ISaveLoadSceneObject _saveLoadSceneObject;
        private readonly IProjectManager _projectManager;
        private readonly ISettingsService _settingsService;
        readonly ApplicationSettings _applicationSettings;
        /// <summary>
        /// The setter only stores the index and does not change SelectedCategory; the constructor
        /// reads this index once to pick the initial category.
        /// </summary>
        public int SelectedCategoryIndex {
            get => selectedCategoryIndex;
            set => selectedCategoryIndex = value;
        } 

        readonly Command _addCommand;
        readonly IInteractionService _interactionService;
        readonly IEntityResolver _entityResolver;
        SaveLoadDto _sceneObjectToAdd;
        bool _isAddWindow;
        string _title;
        string _acceptButtonText;
        private IObjectsWindowViewModel _objectsVM;


        public BaseAddCategoryViewModel SelectedCategory
        {
            get => selectedCategory;
            // Before switching, the outgoing category saves its selected items and the incoming
            // one is initialised. The command is then re-queried because CanAdd in mode 0 reads
            // the new category's repository selection.
            set
            {
                if (value != selectedCategory)
                {
                    selectedCategory?.SaveSelectedItems();
                    selectedCategory = value;
                    selectedCategory?.Init();
                    _addCommand.OnCanExecuteChanged();
                    NotifyPropertyChanged(nameof(SelectedCategory));
                }
            }
        }
        BaseAddCategoryViewModel selectedCategory;
        public ObservableCollection<BaseAddCategoryViewModel> CategoriesViewModels
        {
            get => categoriesViewModels;
            set
            {
                if (value != categoriesViewModels)
                {
                    categoriesViewModels = value;
                    NotifyPropertiesChanged();
                }
            }
        }
        ObservableCollection<BaseAddCategoryViewModel> categoriesViewModels;
            
        LuminaryViewModel _luminaryViewModel;
        public LuminaryViewModel LuminaryViewModel
        {
            get => _luminaryViewModel;
            set
            {
                if (_luminaryViewModel != value)
                {
                    _luminaryViewModel = value;

                    NotifyPropertyChanged(nameof(LuminaryViewModel));
                }
            }
        }

        public AddEntityDialogVMNew(ISettingsService settingsService,
            ISaveLoadSceneObject saveLoadSceneObject,
            IProjectManager projectManager,
            IInteractionService interactionService,
            IEntityResolver entityResolver)
        {
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);
            _saveLoadSceneObject = saveLoadSceneObject;
            _projectManager = projectManager;
            _interactionService = interactionService;
            _entityResolver = entityResolver;
            Title = Resources.AddEntityDialog_Title;

            _addCommand = new Command(DoAdd, CanAdd);

            // Every BaseAddCategoryViewModel the resolver returns becomes a category, in resolver
            // order. The stored static index must fall within this list, or the indexing at the
            // end of the constructor throws.
            var viewModels = _entityResolver.ResolveMany<BaseAddCategoryViewModel>().ToList();
            CategoriesViewModels = new ObservableCollection<BaseAddCategoryViewModel>(viewModels);
            LuminaryViewModel = _entityResolver.Resolve<LuminaryViewModel>();
            // The sender is cast to BusyViewModel. IsBusy is set directly here, separately from
            // CheckBusyState, which only reflects ObjectsVM.
            LuminaryViewModel.BusyChanged += (o, _) =>
            {
                IsBusy = (o as BusyViewModel).IsBusy;
                if (IsBusy)
                    ShowWaitIndicator();
                else
                    HideWaitIndicator();
            };
            CategoriesViewModels.ForEach(category =>
            {
                // Only selections that are RepositoryItemVM instances are forwarded to
                // LuminaryViewModel, and that forwarding is what fills
                // LuminaryViewModel.SelectedObject, the value DoAdd takes in mode 0.
                category.SelectedItemChanged += (o, _) =>
                {
                    if (o is RepositoryItemVM luminary)
                    {
                        LuminaryViewModel?.SetSelectedObject(luminary);
                        _addCommand.OnCanExecuteChanged();
                    }
                };
            });
            // Goes through the SelectedCategory setter, so the initial category is initialised
            // here; there is no previous category, so nothing is saved.
            SelectedCategory = CategoriesViewModels[selectedCategoryIndex];
        }

        public bool FclVisibility => false;
        public string Title
        {
            get => _title;
            set
            {
                if (!string.Equals(value, _title))
                {
                    _title = value;
                    NotifyPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Backed by the static field, so a change carries into later dialogs.
        /// </summary>
        public bool AttachToSurface { get => _attachToSurface; set => _attachToSurface = value; }

        /// <summary>
        /// Every set writes the application setting and saves the Application settings immediately,
        /// even when the value is unchanged.
        /// </summary>
        public bool PreviewEnabled
        {
            get => _applicationSettings.Preview3DObjectsEnabled.Value;
            set
            {
                _applicationSettings.Preview3DObjectsEnabled.Value = value;
                _settingsService.Save(SettingsType.Application);
                NotifyPropertyChanged(nameof(PreviewEnabled));
            }
        }


        /// <summary>
        /// Switches the wording between add and replace. Only Title and AcceptButtonText raise
        /// change notifications here, not IsAddWindow itself.
        /// </summary>
        public bool IsAddWindow
        {
            get => _isAddWindow;
            set
            {
                _isAddWindow = value;
                Title = _isAddWindow ? Resources.AddEntityDialog_Title : Resources.ContextMenu_Replace;
                AcceptButtonText = _isAddWindow ? Resources.Add : Resources.Replace;
            }
        }

        public string AcceptButtonText
        {
            get => _acceptButtonText;
            set
            {
                if (!string.Equals(value, _acceptButtonText))
                {
                    _acceptButtonText = value;
                    NotifyPropertyChanged(nameof(AcceptButtonText));
                }
            }
        }
       
        public ICommand AddCustomLuminaryCommand { get; set; }

        public ICommand AddCommand => _addCommand;

        /// <summary>
        /// Accepts only the first non-null assignment and subscribes to its events once. Later
        /// assignments, including null, are ignored, so the handlers are never attached twice.
        /// </summary>
        public IObjectsWindowViewModel ObjectsVM 
        { 
            get => _objectsVM;
            set
            {
                if (_objectsVM == null && _objectsVM != value && value != null)
                {
                    _objectsVM = value;
                    _objectsVM.BusyChanged += OnChildBusyChanged;
                    _objectsVM.SelectedObjectChanged += OnSelectedObjectChanged;
                }
            }
        }

        /// <summary>
        /// On a change, Activate runs again and IsBusy is recomputed before the UI and the command
        /// are notified.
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
                    _addCommand.OnCanExecuteChanged();
                }
            }
        }

        public SaveLoadDto SceneObjectToAdd { get => _sceneObjectToAdd; set
            {
                if (_sceneObjectToAdd != value)
                {
                    _sceneObjectToAdd = value;
                    NotifyPropertyChanged(nameof(SceneObjectToAdd));
                }
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            ObjectsVM.Deactivate();
            LuminaryViewModel.Deactivate();
        }

        public override void Activate()
        {
            base.Activate();
            ObjectsVM.Activate();
            LuminaryViewModel.Activate();
        }

        /// <summary>
        /// Invoke runs the command refresh and the indicator close on the application dispatcher,
        /// blocking the caller until both finish.
        /// </summary>
        void OnSelectedObjectChanged(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _addCommand.OnCanExecuteChanged();
                HideWaitIndicator();
            });
        }

        void HideWaitIndicator()
        {
            // Closes every open DevExpress splash screen, not only the one created by
            // ShowWaitIndicator.
            SplashScreenManager.CloseAll(false);
        }

        void ShowWaitIndicator()
        {
            var wiScreen = SplashScreenManager.CreateWaitIndicator(null, false);
            wiScreen.ViewModel.Status = Resources.Loading;
            // The owner window is looked up by view name. While the indicator is shown, input to
            // that window's content is blocked.
            var owner = _interactionService.GetView("AddEntityDialogView") as Window;
            wiScreen.Show(owner, WindowStartupLocation.CenterOwner, true, InputBlockMode.WindowContent, 700);
        }

        bool CanAdd(object obj)
        {
            // Mode 0 needs a selection in the current category's repository, and mode 1 needs a
            // selected entity in ObjectsVM; any other index disables the command.
            return _selectedVMIndex switch
            {
                0 => SelectedCategory.Repository.SelectedItem != null,
                1 => ObjectsVM.SelectedEntity != null,
                _ => false,
            };
        }

        void DoAdd()
        {
            // Any index other than 0 or 1 keeps the current SceneObjectToAdd.
            SceneObjectToAdd = _selectedVMIndex switch
            {
                0 => LuminaryViewModel.SelectedObject,
                1 => ObjectsVM.SelectedEntity,
                _ => SceneObjectToAdd
            };
            try
            {
                // Only the first LCLamp is handled. For example, objects [non-lamp, lampA, lampB]
                // save only lampA's data to the project path and put lampA's RepositoryItemId at
                // the front of RecentLuminaries; if that id is already present, its position stays
                // unchanged.
                if (SceneObjectToAdd?.SaveLoadObjects is not null)
                {
                    var addedLamp = SceneObjectToAdd.SaveLoadObjects.OfType<LCLamp>().FirstOrDefault();
                    if (addedLamp is not null)
                    {
                        var projectPath = _projectManager.GetProjectPath();
                        _saveLoadSceneObject.SaveLampsData(new[] { addedLamp }, projectPath);
                        if (!_applicationSettings.RecentLuminaries.Contains(addedLamp.RepositoryItemId))
                        {
                            _applicationSettings.RecentLuminaries.AddToStart(addedLamp.RepositoryItemId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while saving or recording are logged and swallowed, so the dialog still
                // closes with a positive result.
                LogManager.GetCurrentClassLogger().Error(ex, "Save lamps data on 'Recents' on add entity");
            }

            DialogResult = true;
        }

        void OnSelectedVMIndexChanged()
        {
            Activate();
            CheckBusyState();
        }

        void OnChildBusyChanged(object sender, EventArgs e)
        {
            CheckBusyState();
        }

        void CheckBusyState()
        {
            // In mode 0 this clears IsBusy even if the luminary busy handler had set it.
            IsBusy = _selectedVMIndex == 1 && ObjectsVM.IsBusy;
        }
    }
}
