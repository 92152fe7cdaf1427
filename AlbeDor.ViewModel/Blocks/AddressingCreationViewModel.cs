/*
 * Drives a toolbar for creating addressing for the selected lamps by building a temporary
 * projection, letting the user shape it, and then handing it to the addressing manager. Pressing
 * Add runs Start, which builds fresh creation parameters, shares them with the addressing manager
 * and subscribes to their change events. Start then either raises StartProjection or fills a
 * regular raster from the selected cluster's dimensions. While that temporary object exists,
 * rotate, flip and scale buttons edit it, and selection changes restart creation. Save passes the
 * parameters to AutoAddressing and Cancel tears everything down. Property-change notifications for
 * Width, Height, Projection and AddressOrderType keep the view in step.
 */
namespace AlbeDor.ViewModel.Blocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AlbeDor.CommonEntities.Enums;
    using AlbeDor.Model;
    using AlbeDor.Model.Base;
    using AlbeDor.Model.Entities.Addressing.CreationParams;
    using AlbeDor.Model.Enums;
    using AlbeDor.Model.Exceptions;
    using AlbeDor.Model.LT;
    using AlbeDor.Model.Tools;
    using AlbeDor.UI.Strings;
    using AlbeDor.ViewModel.Base;
    using AlbeDor.ViewModel.Enums;
    using AlbeDor.ViewModel.Exceptions;
    using AlbeDor.ViewModel.MenuVM;
    using AlbeDor.ViewModel.Services;

    /// <summary>
    /// Укрупнённое создание новых проекций во вкладке адресации
    /// </summary>
    public class AddressingCreationViewModel : Base.BlockVM
    {
        /// <summary>
        /// Rotation wraps into the range MinAngle up to but not including MaxAngle. SquareSize is
        /// kept between MinSquareSize and MaxSquareSize by the scale buttons' can-execute checks.
        /// </summary>
        private const int MaxAngle = 360;
        private const int MinAngle = 0;
        private const int MinSquareSize = 1;
        private const int MaxSquareSize = 10;

        /// <summary>
        /// Which kind of temporary projection Start builds. SetProjectionType sets it from the two
        /// check buttons, and SetTypeAsProjection forces Projection.
        /// </summary>
        private AlbeDor.CommonEntities.Enums.ProjectionTypes _type;
        private readonly ISelection _selection;
        private readonly SceneManager _sceneManager;
        private readonly IAddressingManager _addressingManager;
        private readonly ITreeVMFactory _treeVMFactory;
        private readonly IInteractionService _interactionService;

        public event Action<bool> StartProjection;
        public event EventHandler StopProjection;
        private CheckButtonVM _regularBtn;
        private CheckButtonVM _projectionBtn;
        private System.Collections.ObjectModel.ObservableCollection<BaseButtonVM> _menuVM;
        /// <summary>
        /// The temporary object being created. It is null when no creation is in progress, and
        /// HasTempObject tests its LampProjection. Start also hands it to the addressing manager.
        /// </summary>
        private AlbeDor.Model.Entities.Addressing.CreationParams.AddressingCreationParams _addressingCreationParams;

        public AddressingCreationViewModel(ISelection selection,
            SceneManager sceneManager, IAddressingManager addressingManager,
            ITreeVMFactory treeVMFactory, IInteractionService interactionService)
        {
            _treeVMFactory = treeVMFactory ?? throw new ArgumentNullException(nameof(treeVMFactory));
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _sceneManager = sceneManager ?? throw new ArgumentNullException(nameof(sceneManager));
            _addressingManager = addressingManager ?? throw new ArgumentNullException(nameof(addressingManager));
            PropertyGridVM = new PropertyGridViewModel();
            _selection = selection;
            CreateCommands();
            // SetTypeAsProjection must run after CreateCommands because it sets
            // _projectionBtn.IsChecked. Creation therefore starts in projection mode.
            SetTypeAsProjection();

            // The square size starts at its maximum, so at first only the reducing scale command
            // can execute.
            SquareSize = MaxSquareSize;
        }

        /// <summary>
        /// Ширина создаваемого раструба
        /// </summary>
        public int Width => _addressingCreationParams?.LampProjection.RotatedWidth ?? 0;

        /// <summary>
        /// Высота создаваемого раструба
        /// </summary>
        public int Height => _addressingCreationParams?.LampProjection.RotatedHeight ?? 0;

        /// <summary>
        /// Falls back to Spatial while no creation parameters exist. Start reuses the same default.
        /// </summary>
        public AddressingCreationParams.OrderTypes AddressOrderType => _addressingCreationParams?.OrderType
                                                                    ?? AddressingCreationParams.OrderTypes.Spatial;

        /// <summary>
        /// Отображение создаваемого раструба
        /// </summary>
        public IList<IntPoint> Projection
        {
            get
            {
                // With no temporary projection the view gets an empty list rather than null.
                if (_addressingCreationParams?.LampProjection == null)
                {
                    return new List<IntPoint>();
                }

                // A new list is built on every read. It flattens the points of each lamp
                // projection in the rotated mapping into one sequence.
                List<IntPoint> lst = new List<IntPoint>();

                _addressingCreationParams.LampProjection.RotatedProjectionMapping.ForEach(a =>
                {
                    lst.AddRange(a.Points);
                });
                return lst;
            }
        }

        public int SquareSize { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<BaseButtonVM> MenuVM
        {
            get => _menuVM;
            set
            {
                _menuVM = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// ViewModel свойств объекта для окна свойств
        /// </summary>
        public PropertyGridViewModel PropertyGridVM { get; set; }

        public void Stop()
        {
            if (HasTempObject())
            {
                Cancel();
            }
        }

        private void CreateCommands()
        {
            // Buttons that share a SeparatorId form one toolbar group: 0 is add/save/cancel, 1 is
            // the projection type pair, 2 is rotate and flip, 3 is scale.
            _menuVM = new System.Collections.ObjectModel.ObservableCollection<BaseButtonVM>();

            // Add is enabled only when lamps are selected, no creation is running, a universe is
            // selected and none of the selected lamps already has an address.
            _menuVM.Add(new ButtonVM(Resources.Add, ToolbarIcons.Add, _ => Start(), _ => CanCreateAddressing())
            {
                SeparatorId = 0
            });

            _menuVM.Add(new ButtonVM(Resources.Save, ToolbarIcons.Check, _ => End(), _ => HasTempObject())
            {
                SeparatorId = 0
            });

            _menuVM.Add(new ButtonVM(Resources.Cancel, ToolbarIcons.Close, _ => Cancel(), _ => HasTempObject())
            {
                SeparatorId = 0
            });

            // The two check buttons share GroupIndex 1, so one of them is checked at a time.
            // Clicking one only records the type, which takes effect at the next Start. Both are
            // disabled while a temporary object exists.
            _regularBtn = new CheckButtonVM(Resources.RasterProp_Regular, ToolbarIcons.RegularRaster, _ => SetProjectionType(ProjectionTypes.Regular), _ => CanCreateRegularProjection())
            {
                GroupIndex = 1,
                SeparatorId = 1
            };
            _projectionBtn = new CheckButtonVM(Resources.RasterProp_Projection, ToolbarIcons.ProjectionRaster, _ => SetProjectionType(ProjectionTypes.Projection), _ => CanCreateProjection())
            {
                GroupIndex = 1,
                SeparatorId = 1
            };

            _menuVM.Add(_projectionBtn);
            _menuVM.Add(_regularBtn);

            _menuVM.Add(new ButtonVM(Resources.RotateRight, ToolbarIcons.RotateRight, _ => Rotate(90), CanRotateProjection)
            {
                SeparatorId = 2
            });

            _menuVM.Add(new ButtonVM(Resources.RotateLeft, ToolbarIcons.RotateLeft, _ => Rotate(-90), CanRotateProjection)
            {
                SeparatorId = 2
            });

            _menuVM.Add(new ButtonVM(Resources.Rotate180, ToolbarIcons.Rotate180, _ => Rotate(180), CanRotateProjection)
            {
                SeparatorId = 2
            });

            _menuVM.Add(new ButtonVM(Resources.FlipVertical, ToolbarIcons.FlipVertical, _ => FlipVertical(), CanRotateProjection)
            {
                SeparatorId = 2
            });

            _menuVM.Add(new ButtonVM(Resources.FlipHorizontal, ToolbarIcons.FlipHorizontal, _ => FlipHorizontal(), CanRotateProjection)
            {
                SeparatorId = 2
            });

            // The scale-up button passes reduce = false, so it increments SquareSize. The
            // scale-down button decrements it.
            _menuVM.Add(new ButtonVM(Resources.ScaleUp, ToolbarIcons.MagnifyReduce, _ => MagnifySquareSize(false), _ => CanMagnifyProjection(false))
            {
                SeparatorId = 3
            });
            _menuVM.Add(new ButtonVM(Resources.ScaleDown, ToolbarIcons.MagnifyIncreace, _ => MagnifySquareSize(true), _ => CanMagnifyProjection(true))
            {
                SeparatorId = 3
            });
        }

        /// <summary>
        /// The bounds checks apply the same way whether or not a projection exists.
        /// </summary>
        private bool CanMagnifyProjection(bool reduce)
        {
            if (_addressingCreationParams?.LampProjection != null)
            {
                return reduce
                    ? SquareSize > MinSquareSize
                    : SquareSize < MaxSquareSize;
            }
            return reduce
                ? SquareSize > MinSquareSize
                : SquareSize < MaxSquareSize;
        }

        /// <summary>
        /// Has no bounds check of its own and relies on CanMagnifyProjection to disable the button
        /// at the limits. Only SquareSize is notified.
        /// </summary>
        private void MagnifySquareSize(bool reduce)
        {
            if (reduce)
            {
                SquareSize--;
            }
            else
            {
                SquareSize++;
            }

            NotifyPropertyChanged(nameof(SquareSize));
        }

        private bool CanCreateAddressing()
        {
            // AreAllLampsNotAddressed receives a snapshot array of the selected lamps.
            return _selection.Lamps.Any()
                   && !HasTempObject()
                   && _addressingManager.SelectedUniverse != null
                   && _addressingManager.AreAllLampsNotAddressed(_selection.Lamps.ToArray());
        }

        private bool HasTempObject()
        {
            return _addressingCreationParams?.LampProjection != null;
        }

        private bool CanCreateProjection()
        {
            return _selection.Type != SelectionType.None && !HasTempObject();
        }

        private bool CanCreateRegularProjection()
        {
            // A regular raster is derived from a cluster's dimension map, so it needs either a
            // cluster or a single instance inside one.
            return (_selection.Type == SelectionType.Cluster || _selection.Type == SelectionType.SingleInstance)
                   && !HasTempObject();
        }

        private void SetProjectionType(ProjectionTypes type)
        {
            _type = type;
        }

        private bool CanRotateProjection(object obj)
        {
            return _addressingCreationParams?.LampProjection != null;
        }

        private void Rotate(int degree)
        {
            // A single wrap is enough for the steps the toolbar uses (±90, 180) as long as the
            // stored angle is already in range. For example, 270 + 90 = 360 becomes 0, and 0 − 90
            // = −90 becomes 270.
            int angle = _addressingCreationParams.LampProjection.Angle + degree;
            if (angle >= MaxAngle)
            {
                angle -= MaxAngle;
            }
            else if (angle < MinAngle)
            {
                angle += MaxAngle;
            }

            _addressingCreationParams.LampProjection.Angle = angle;
        }

        private void FlipHorizontal()
        {
            _addressingCreationParams.LampProjection.IsFlipHorizontal = !_addressingCreationParams.LampProjection.IsFlipHorizontal;
        }

        private void FlipVertical()
        {
            _addressingCreationParams.LampProjection.IsFlipVertical = !_addressingCreationParams.LampProjection.IsFlipVertical;
        }

        private void Start()
        {
            // Falls back to Projection when Regular is checked but the selection cannot supply a
            // cluster, or when neither type button is checked.
            if (((_regularBtn.IsChecked
                  && _selection.Type != SelectionType.Cluster
                  && _selection.Type != SelectionType.SingleInstance)
                 || !_regularBtn.IsChecked && !_projectionBtn.IsChecked))
            {
                SetTypeAsProjection();
            }

            // Handlers are detached from the previous parameters before they are replaced.
            // Otherwise a restart from OnSelectionChanged would leave old objects still wired to
            // this view model.
            UnSubscribe();
            // The order type the user picked survives a restart. A first Start gets Spatial.
            var orderType = _addressingCreationParams?.OrderType ?? AddressingCreationParams.OrderTypes.Spatial;
            _addressingCreationParams = new AlbeDor.Model.Entities.Addressing.CreationParams.AddressingCreationParams();
            _addressingCreationParams.OrderType = orderType;
            _addressingManager.AddressingCreationParams = _addressingCreationParams;
            
            // Subscribe runs before the projection is filled, so its events already reach this
            // view model.
            Subscribe();
            switch (_type)
            {
                case ProjectionTypes.Projection:
                    StartProjectioning(true);
                    break;
                case ProjectionTypes.Regular:
                    OnCreatingRegularRaster(_addressingCreationParams.LampProjection);
                    break;
            }

            UpdatePropertyGrid();
        }

        private void End()
        {
            // If the exception is raised, the temporary object and subscriptions stay in place so
            // the user can adjust and save again. Only a successful AutoAddressing is followed by
            // Cancel.
            var universe = _addressingManager.SelectedUniverse;

            try
            {
                _addressingManager.AutoAddressing(universe, _addressingCreationParams);
            }
            catch (AutoAddressingException ex)
            {
                _interactionService.ShowErrorBox(ex.Message, Resources.Error);
                return;
            }

            Cancel();
        }

        private void Cancel()
        {
            // UnSubscribe needs the current parameters to detach their events, so it must run
            // before the field is cleared.
            UnSubscribe();
            _addressingCreationParams = null;

            // StopProjection is raised only for Projection mode, mirroring the StartProjection
            // raised in Start. A regular raster never raised it.
            if (_type == ProjectionTypes.Projection)
            {
                StopProjectioning();
            }

            // With the parameters cleared, Width and Height now read 0 and Projection reads an
            // empty list.
            NotifyPropertiesChanged(nameof(Width), nameof(Height), nameof(Projection));
            UpdatePropertyGrid();
        }

        private void UpdatePropertyGrid()
        {
            // After Cancel this passes null parameters, so the factory decides what the grid shows
            // when nothing is being created.
            var vm = _treeVMFactory.GetViewModel(_addressingCreationParams);
            PropertyGridVM.SetSelection(vm, VisualAppearenceTypes.Adding);
        }

        private void OnCreatingRegularRaster(AlbeDor.Model.Entities.Nondrawable.Raster temp)
        {
            // Takes the cluster from the selection and drops its smallest dimension, keeping the
            // other two as raster axes. With dims [4, 1, 6], index 1 is removed, so x = 0 and y =
            // 2, giving a 4 by 6 raster. On a tie such as [2, 2, 5], FindIndex drops the first
            // one, leaving x = 1 and y = 2.
            var cluster = GetCluster();
            var instance = cluster.GetInstances().First();
            List<int> dims = cluster.Dimensions;
            List<int> ids = new List<int>() { 0, 1, 2 };
            int min = dims.Min();
            int ignoreIndex = dims.FindIndex(a => a == min);
            ids.RemoveAt(ignoreIndex);

            var x = ids[0];
            var y = ids[1];

            temp.DimensionX = dims[x];
            temp.DimensionY = dims[y];
            temp.ProjectionMapping = GetRegularMapping(cluster, x, y);
        }

        private static IReadOnlyList<AlbeDor.Model.Base.LampProjection> GetRegularMapping(AlbeDor.Model.Entities.Nondrawable.Cluster.LCBaseCluster cl, int x, int y)
        {
            var lampProjections = new System.Collections.Generic.List<AlbeDor.Model.Base.LampProjection>();

            // Each map key is a lamp's index list inside the cluster. Only entries that are LCLamp
            // become projections, each with a single point at the key's x and y components.
            foreach (var item in cl.ReadOnlyDimensionsMap)
            {
                List<int> ids = item.Key;

                if (item.Value is AlbeDor.Model.Entities.Drawable.LCLamp lamp)
                {
                    // The projection carries the lamp's logical pixel count and colour count from
                    // its descriptor.
                    var projection = new AlbeDor.Model.Base.LampProjection(item.Value.Id, lamp.LampDescriptor.AddressMapInfo.LogicalPixelsCount, lamp.LampDescriptor.Colors.Count);
                    var point = new IntPoint(ids[x], ids[y]);
                    projection.AddPoint(point);
                    lampProjections.Add(projection);
                }
            }

            return lampProjections;
        }

        /// <summary>
        /// Отрабатывает поворот раструба
        /// </summary>
        private void OnRotationChanged(object sender, EventArgs e)
        {
            // A rotation can swap width and height, so all three shape properties are refreshed.
            NotifyPropertiesChanged(nameof(Width), nameof(Height), nameof(Projection));
        }

        private void StartProjectioning(bool isEditable)
        {
            // isEditable is forwarded to listeners. When nothing is selected, Width is
            // additionally notified.
            StartProjection?.Invoke(isEditable);

            if (_selection.Type == SelectionType.None)
            {
                NotifyPropertyChanged(nameof(Width));
            }
        }

        private void StopProjectioning()
        {
            StopProjection?.Invoke(this, EventArgs.Empty);
        }

        private AlbeDor.Model.Entities.Nondrawable.Cluster.LCBaseCluster GetCluster()
        {
            // Only Cluster and SingleInstance selections yield a cluster. For a single instance it
            // is the parent of the first transformed object. Any other selection type throws
            // ClusterNotFoundException.
            if (_selection.Type == SelectionType.Cluster)
            {
                return _selection.GetSingleObject<AlbeDor.Model.Entities.Nondrawable.Cluster.LCBaseCluster>();
            }
            else if (_selection.Type == SelectionType.SingleInstance)
            {
                return _selection.TransformationObjects.First().Parent as AlbeDor.Model.Entities.Nondrawable.Cluster.LCBaseCluster;
            }
            else
            {
                throw new ClusterNotFoundException();
            }
        }

        /// <summary>
        /// Must be called only after _addressingCreationParams is set, because it dereferences it
        /// and its LampProjection.
        /// </summary>
        private void Subscribe()
        {
            _addressingCreationParams.LampProjection.DimensionChanged += DimensionChanged;
            _addressingCreationParams.LampProjection.ProjectionChanged += OnProjectionMappingChanged;
            _addressingCreationParams.LampProjection.RotationChanged += OnRotationChanged;
            _addressingCreationParams.OrderTypeChanged += OnOrderTypeChanged;

            _selection.Changed += OnSelectionChanged;
            _addressingManager.SelectedUniverseObjectsChanged += OnSelectedUniverseObjectsChanged;
        }

        private void OnSelectedUniverseObjectsChanged()
        {
            // A change to the selected universe's objects abandons the running creation.
            Cancel();
            UpdatePropertyGrid();
        }

        private void UnSubscribe()
        {
            // The selection handler is always detached. The parameter and manager handlers are
            // detached only when parameters exist, since they were attached together in Subscribe.
            _selection.Changed -= OnSelectionChanged;
            if (_addressingCreationParams == null)
            {
                return;
            }

            _addressingCreationParams.LampProjection.DimensionChanged -= DimensionChanged;
            _addressingCreationParams.LampProjection.ProjectionChanged -= OnProjectionMappingChanged;
            _addressingCreationParams.LampProjection.RotationChanged -= OnRotationChanged;
            _addressingCreationParams.OrderTypeChanged -= OnOrderTypeChanged;
            _addressingManager.SelectedUniverseObjectsChanged -= OnSelectedUniverseObjectsChanged;
        }

        private void OnOrderTypeChanged(AddressingCreationParams.OrderTypes obj)
        {
            NotifyPropertyChanged(nameof(AddressOrderType));
        }

        private void DimensionChanged(object sender, EventArgs e)
        {
            NotifyPropertiesChanged(nameof(Width), nameof(Height));
        }

        /// <summary>
        /// Отрабатывает изменение отображения растра
        /// </summary>
        private void OnProjectionMappingChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Projection));
        }

        /// <summary>
        /// Отрабатывает смену выборки
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // During creation a selection change restarts Start with the new selection, first
            // falling back from Regular to Projection if the new selection has no cluster. Without
            // a temporary object only the property grid is refreshed.
            if (HasTempObject())
            {
                if (_type == ProjectionTypes.Regular
                    && _selection.Type != SelectionType.Cluster
                    && _selection.Type != SelectionType.SingleInstance)
                {
                    SetTypeAsProjection();
                }
                Start();
            }
            else
            {
                UpdatePropertyGrid();
            }
        }

        private void SetTypeAsProjection()
        {
            // The checked button and _type are set together so the toolbar shows the mode Start
            // will use.
            _projectionBtn.IsChecked = true;
            _type = ProjectionTypes.Projection;
        }
    }
}
