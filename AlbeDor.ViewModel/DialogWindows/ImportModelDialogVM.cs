/*
 * Hosts the model import dialog and works with a child IImportObjectWindowViewModel that loads and
 * previews files. The child is attached once through ObjectsVM, after which its busy and selection
 * events keep IsBusy and the Add command's enabled state in step. Activate hands FilePath to the
 * child to start loading, and the Select command lets the user pick another file. Add copies the
 * child's selected entity into SceneObjectToAdd and closes the dialog with DialogResult true.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using ApplicationSettings = AlbeDor.Model.Settings.ApplicationSettings;

namespace AlbeDor.ViewModel.DialogWindows{
    public class ImportModelDialogVM : BaseDialogViewModel, IImportModelDialogVM
    {
        public ICommand AddCommand => _addCommand;
        private readonly ISettingsService _settingsService;
        private readonly ApplicationSettings _applicationSettings;
        private readonly Command _addCommand;
        private readonly Command _selCommand;
        /// <summary>
        /// This field is static, so the attach-to-surface choice carries over between dialog
        /// instances for the life of the process.
        /// </summary>
        private static bool _attachToSurface = true;
        private SaveLoadDto? _sceneObjectToAdd;
        private string? _title;
        private CancellationTokenSource? _tokenSource;
        public ICommand SelectCommand => _selCommand;




        public ImportModelDialogVM(ISettingsService settingsService)
        {
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _applicationSettings = (ApplicationSettings)_settingsService.GetSettings(SettingsType.Application);
            _addCommand = new Command(DoAdd, CanAdd);
            _selCommand = new Command(DoSelect, CanSelect);
        }

        public string? Title
        {
            get => _title;
            set
            {
                // The stored title is always the resource prefix, a space and the assigned value,
                // so reading Title and assigning it back would repeat the prefix.
                _title = Resources.AddEntityDialog_Title + " " + value;
                NotifyPropertyChanged(nameof(Title));
            }
        }



        public bool AttachToSurface
        {
            get => _attachToSurface;
            set => _attachToSurface = value;
        }

        public string? FilePath { get; set; }


        IImportObjectWindowViewModel? _objectsVM;

        public IImportObjectWindowViewModel? ObjectsVM
        {
            get => _objectsVM;
            set
            {
                // Only the first non-null assignment takes effect and later values are ignored, so
                // the handlers are subscribed exactly once.
                if (_objectsVM == null && !ReferenceEquals(_objectsVM, value) && value != null)
                {
                    _objectsVM = value;
                    _objectsVM.BusyChanged += OnChildBusyChanged;
                    _objectsVM.SelectedObjectChanged += OnSelectedObjectChanged;
                }
            }
        }
        public SaveLoadDto? SceneObjectToAdd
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

        public override void Deactivate()
        {
            base.Deactivate();

            _objectsVM.Deactivate();
        }
        private void OnSelectedObjectChanged(object? sender, EventArgs e)
        {
            // Selection changes can be raised from the child's background load, so the Add command
            // is re-evaluated through the UI dispatcher.
            Application.Current.Dispatcher.Invoke(_addCommand.OnCanExecuteChanged);
        }

        private void OnChildBusyChanged(object? sender, EventArgs e)
        {
            CheckBusyState();
        }

        public override void Activate()
        {
            base.Activate();

            // ObjectsVM must already be assigned here; setting CurrentFile on the child starts
            // loading that file immediately.
            ObjectsVM.CurrentFile = FilePath;
        }

        private void CheckBusyState()
        {
            IsBusy = ObjectsVM.IsBusy;
            Application.Current.Dispatcher.Invoke(() => _addCommand.OnCanExecuteChanged());
        }

        private bool CanAdd(object obj) => ObjectsVM.SelectedEntity != null && IsBusy == false;

        private void DoAdd()
        {
            SceneObjectToAdd = _objectsVM.SelectedEntity;
            DialogResult = true;
        }
        
        private bool CanSelect(object obj) => true;

        private async void DoSelect()
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new();
            fileDialog.Filter = "All supported|*.fbx;*.obj;*.3ds;*.ifc;*.gltf;*.glb";
            fileDialog.RestoreDirectory = true;
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && File.Exists(fileDialog.FileName))
            {
                ObjectsVM.UnselectItem();
                FilePath = fileDialog.FileName;
                // The child's load method blocks until loading finishes, so it runs on a worker
                // thread to keep the dialog responsive; when it returns true, the title shows the
                // full path.
                if (await Task.Run(() => ObjectsVM.NewFileTreeOnSelectedChanged(FilePath))) Title = fileDialog.FileName;
            }
        }
    }
}
