/*
 * Gathers cameras from the default logical tree and scenarios from the scenario manager into
 * bindable lists, built once in the constructor, and tracks which camera and which scenario are
 * selected. Both lists are rebuilt on the application's dispatcher thread, and each gets a single
 * Empty entry when its source has none, so neither list is left empty after construction.
 * Selection changes raise both a property notification and a dedicated event for listeners outside
 * data binding.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows.Settings;

namespace AlbeDor.ViewModel.Render
{
    public class ProjectVM : Notifier
    {
        public ProjectVM(ILogicalTreeService logicalTreeService, ScenarioManager scenarioManager)
        {
            _scenarioManager = scenarioManager ?? throw new ArgumentNullException(nameof(scenarioManager));
            _logicalTree = logicalTreeService.GetLogicalTree(LogicalTreeType.Default);
            
            // The collections must exist before the fill methods run, because those methods clear
            // and add to them.
            Cameras = new ObservableCollection<CameraVM>();
            Scenarios = new ObservableCollection<ScenarioVM>();
            FillCameraList();
            FillScenarioList();
        }


        public ObservableCollection<CameraVM> Cameras { get; set; }
        private CameraVM _selectedCamera;
        public CameraVM SelectedCamera
        {
            get
            {
                return _selectedCamera;
            }

            set
            {
                // Reference comparison, so assigning the instance already selected raises nothing.
                if (_selectedCamera != value)
                {
                    _selectedCamera = value;
                    NotifyPropertyChanged(nameof(SelectedCamera));
                    // Fires after the property notification, so handlers read the new value.
                    SelectedCameraChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler SelectedCameraChanged;
        public ObservableCollection<ScenarioVM> Scenarios { get; set; }
        private ScenarioVM _selectedScenario;
        public ScenarioVM SelectedScenario
        {
            get
            {
                return _selectedScenario;
            }

            set
            {
                if (_selectedScenario != value)
                {
                    _selectedScenario = value;
                    NotifyPropertyChanged(nameof(SelectedScenario));
                    SelectedScenarioChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private SceneManager _logicalTree;
        private ScenarioManager _scenarioManager;

        public event EventHandler SelectedScenarioChanged;

        private void FillScenarioList()
        {
            // Invoke runs synchronously on the UI thread, where changes to bound
            // ObservableCollections have to be made.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Scenarios.Clear();

                var scenarios = _scenarioManager.GetPrimitives<Model.Entities.Playing.Scenario>();

                foreach(var item in scenarios)
                {
                    Scenarios.Add(new ScenarioVM(item));
                }

                // Added only when the manager returned no scenarios; a single real scenario keeps
                // the Empty entry out.
                if (!scenarios.Any()) Scenarios.Add(ScenarioVM.Empty);
            });
        }

        private void FillCameraList()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Cameras.Clear();

                var primitives = _logicalTree.GetPrimitives<Camera>();

                foreach (var item in primitives)
                {
                    Cameras.Add(new CameraVM(item));
                }

                if (!primitives.Any()) Cameras.Add(CameraVM.Empty);
            });
        }
    }
}
