/*
 * Backs a raster editor block that creates a temporary raster from the selected lamps or cluster,
 * saves it to history or cancels it, and otherwise shows the raster picked in the selection.
 * Creation runs Start, then SetTempObj, then SetRaster, which hooks the raster's change events and
 * refreshes the property grid and Projection; End and Cancel both clear the temp object through
 * SetTempObj(null). A projection raster is handed to the view through the StartProjection and
 * StopProjection events, while a regular raster's pixel mapping is computed here from the cluster
 * grid. The temp raster is shared with RasterManager.TempRaster, and whether one exists gates the
 * menu commands and the selection handling. Selection changes are followed only between Activate
 * and Deactivate.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Exceptions;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UI_Strings = AlbeDor.UI.Strings.Resources;

namespace AlbeDor.ViewModel.Blocks
{
	public class RasterEditorViewModel : BlockVM
    {
        /// <summary>
        /// The argument is true when a new temp projection raster is being edited and false when a
        /// raster taken from the selection is only shown.
        /// </summary>
        public event Action<bool> StartProjection;
		public event EventHandler StopProjection;
		/// <summary>
		/// Raised only on selection changes with no creation in progress, just before the selected
		/// raster is set.
		/// </summary>
		public event EventHandler ToggleFitAfterUpdate;
		
        /// <summary>
        /// Kind of raster Start will build; the constructor sets Projection, and code falls back to
        /// Projection whenever Regular does not fit the selection.
        /// </summary>
        private ProjectionTypes _type;

		private const int MaxAngle = 360;
		private const int MinAngle = 0;
		private const int MinSquareSize = 1;
		private const int MaxSquareSize = 120;
		private readonly ITreeVMFactory _treeVMFactory;

		private CheckButtonVM _regularBtn;
		private CheckButtonVM _projectionBtn;
		private Raster _raster;

		private ObservableCollection<BaseButtonVM> _menuVM;
		/// <summary>
		/// The raster being created and not yet saved, null when no creation is in progress;
		/// SetTempObj stores the same instance in RastMan.TempRaster.
		/// </summary>
		private Raster _tempRaster;

		private bool _selectedAll;
        public RasterEditorViewModel(ISelection selection, SceneManager sceneManager,RasterManager rasterManager, ITreeVMFactory treeVMFactory, IInteractionService interactionService)
		{
			_treeVMFactory = treeVMFactory ?? throw new ArgumentNullException(nameof(treeVMFactory));
			InteractionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));

            Selection = selection ?? throw new ArgumentNullException(nameof(selection));
			Scm = sceneManager ?? throw new ArgumentNullException(nameof(sceneManager));
			RastMan = rasterManager ?? throw new ArgumentNullException(nameof(rasterManager));
			PropertyGridVM = new PropertyGridViewModel();

			_tempRaster = null;
			Selection = selection;

			// Must run before SetTypeAsProjection, which sets IsChecked on _projectionBtn, a
			// button created here.
			CreateCommands();

			SetTypeAsProjection();

			SquareSize = 15;

			// Only the RemoveAll action clears the shown raster; other update actions are ignored.
			RastMan.ObjectsUpdated += OnProjectClosing;
        }

		private void OnProjectClosing(object sender, UpdateObjectsEventArgs e)
		{
			if(e.Action == InformAction.RemoveAll)
			{
				Raster = null;
			}
		}

		public bool MenuVisible => CanCreateRaster();

        /// <summary>
        /// смежные пиксели 
        /// </summary>
        public IList<IntPoint> Projection
		{
			// Joins the points of every lamp in RotatedProjectionMapping into one new list on each
			// read, so the view gets rotated coordinates; without a raster it returns an empty
			// list.
			get
			{
				if (_raster == null)
				{
					return new List<IntPoint>(0);
				}

				List<IntPoint> lst = new List<IntPoint>();
				_raster.RotatedProjectionMapping.ForEach(a => lst.AddRange(a.Points));
				return lst;
			}

		}
		public Raster Raster
		{
			get => _raster;
			// A non-null value moves the NameChanged subscription from the old raster to the new
			// one and rebuilds Title; null only clears the field and leaves Title as it was.
			set
			{
				// значения которые нужно изменять
				if (value != null)
				{
					if (_raster != null)
                    {
						_raster.NameChanged -= rasterNameChanged;
					}
					
					_raster = value;
					_raster.NameChanged += rasterNameChanged;
					Title = UI_Strings.Entity_Raster + " " + (_raster?.DisplayName ?? string.Empty);
				}
				else
                {
					_raster = null;
                }

				NotifyPropertyChanged(nameof(Raster));
			}
		}

        #region Фрейм(Соответствует цветовому пикселю матрицы светильника)

        /// <summary>
        /// Keeps the title in step when the shown raster is renamed.
        /// </summary>
        private void rasterNameChanged(object sender, EventArgs e)
        {
			Title = UI_Strings.Entity_Raster + " " + (_raster?.DisplayName ?? string.Empty);
        }

        /// <summary>
        /// Set to 15 by the constructor; the setter applies no range check.
        /// </summary>
        public int SquareSize { get; set; }

        #endregion

        public ObservableCollection<BaseButtonVM> MenuVM
		{
			get => _menuVM;
			set
			{
				_menuVM = value;
				NotifyPropertyChanged(nameof(MenuVM));
			}
		}

		public PropertyGridViewModel PropertyGridVM { get; set; }
		public ISelection Selection { get; }

		public AlbeDor.Model.LT.SceneManager Scm { get; }

		public IInteractionService InteractionService { get; }

		public RasterManager RastMan { get; }

		public bool SelectAll
		{
			get => _selectedAll;
			set
			{
				if (value != _selectedAll)
				{
					_selectedAll = value;
					NotifyPropertyChanged(nameof(SelectAll));
				}
			}
		}

		/// <summary>
		/// Throws away an unsaved raster without asking.
		/// </summary>
		public void Stop()
		{
			if (HasTempObject())
			{
				Cancel();
			}
		}

		/// <summary>
		/// With a temp raster, asks whether to save: Yes saves through End, No discards through
		/// Cancel, and Cancel returns false so the block stays active; every other case returns
		/// true.
		/// </summary>
		public bool CanDeactivate()
		{
			// возможно активен режим создания растра
			if (HasTempObject())
			{
				MessageWindowResult messageBoxResult = InteractionService.ShowWarningBox(UI_Strings.SaveRaster, UI_Strings.ApplicationName, MessageWindowButtons.YesNoCancel);
				switch (messageBoxResult)
				{
					case MessageWindowResult.Yes:
						End();
						break;
					case MessageWindowResult.No:
						Cancel();
						break;
					case MessageWindowResult.Cancel:
						return false;
				}
			}

			return true;
		}

		protected override void Activate()
		{
			base.Activate();

			// Deactivate removes this same handler, so repeated activation does not stack
			// subscriptions.
			Selection.Changed += OnSelectionChanged;
        }

		protected override void Deactivate()
		{
			base.Deactivate();

			Selection.Changed -= OnSelectionChanged;
		}

		/// <summary>
		/// The type buttons are kept in fields because Start and SetTypeAsProjection read and set
		/// their IsChecked state; their actions only record the type, and the raster itself is
		/// built later in Start.
		/// </summary>
		private void CreateCommands()
		{
			_menuVM = new ObservableCollection<BaseButtonVM>();

			_menuVM.Add(new ButtonVM(UI_Strings.Add,
					ToolbarIcons.Add,
					_ => Start(),
                    _ => CanCreateRaster()) { SeparatorId = 0 });

			_menuVM.Add(new ButtonVM(UI_Strings.Save,
					ToolbarIcons.Check,
					_ => End(),
					_ => HasTempObject()) { SeparatorId = 0 });

			_menuVM.Add(new ButtonVM(UI_Strings.Cancel,
					ToolbarIcons.Close,
					_ => Cancel(),
					_ => HasTempObject()) { SeparatorId = 0 });

			// Это регулярный растр, Не Projection
			_regularBtn = new CheckButtonVM(UI_Strings.RasterProp_Regular,
				ToolbarIcons.RegularRaster,
				_ => SetProjectionType(ProjectionTypes.Regular),
				_ => CanCreateRegularRaster())
			{
				GroupIndex = 1,
				SeparatorId = 1
			};

			_projectionBtn = new CheckButtonVM(UI_Strings.RasterProp_Projection,
				ToolbarIcons.ProjectionRaster,
				_ => SetProjectionType(ProjectionTypes.Projection),
				_ => CanCreateProjectionRaster())
			{
				GroupIndex = 1,
				SeparatorId = 1
			};

			_menuVM.Add(_projectionBtn);
			_menuVM.Add(_regularBtn);
		}

		/// <summary>
		/// Adding needs selected lamps, a selection that is not a raster, and no creation in
		/// progress.
		/// </summary>
		private bool CanCreateRaster()
		{
			var sLamps = Selection.Lamps;
			return Selection.Type != SelectionType.Raster && sLamps.Any() && !HasTempObject();
        }

		private bool HasTempObject()
		{
			return _tempRaster != null;
		}

		private bool CanCreateProjectionRaster()
		{
			return Selection.Type != SelectionType.None && !HasTempObject();
		}

		/// <summary>
		/// Regular needs a cluster selection, or a single instance whose first transformation
		/// object is a cluster whose first instance is an LCLamp.
		/// </summary>
		private bool CanCreateRegularRaster()
		{
			if (HasTempObject())
            {
				return false;
            }
			if (Selection.Type == SelectionType.Cluster)
			{
				return true;
			}
			if (Selection.Type == SelectionType.SingleInstance)
			{
				var cluster = Selection.TransformationObjects.FirstOrDefault() as LCBaseCluster;
				var clusterObjects = cluster?.GetInstances().FirstOrDefault();
				 
				// check if clusterObjects is LCLamp
				return clusterObjects is LCLamp;
			} 
			return false;
		}

		private void SetProjectionType(ProjectionTypes type)
		{
			_type = type;
		}

		/// <summary>
		/// Falls back to Projection when Regular is checked but the selection is neither a cluster
		/// nor a single instance, or when neither button is checked.
		/// </summary>
		private void Start()
		{
			if ((_regularBtn.IsChecked && Selection.Type != SelectionType.Cluster
				 						&& Selection.Type != SelectionType.SingleInstance) ||
				(!_regularBtn.IsChecked && !_projectionBtn.IsChecked))
			{
				SetTypeAsProjection();
			}

			var temp = new Raster()
			{
				Id = RastMan.GetNewCurrentId(),
				Name = RastMan.GetNewName("Raster")
            };

			// For Regular the mapping is built before SetTempObj, so SetRaster and the property
			// grid see finished dimensions; for Projection the temp raster is set first and the
			// view is then asked to start editing.
			switch (_type)
			{
				case ProjectionTypes.Projection:
					SetTempObj(temp);
					StartProjectioning(true);
					break;
				case ProjectionTypes.Regular:
					OnCreatingRegularRaster(temp);
					SetTempObj(temp);
					break;
			}
		}

		/// <summary>
		/// Needs a temp raster: it is locked, recorded as a history command, and Cancel then clears
		/// it and stops projection mode.
		/// </summary>
		private void End()
		{
            _tempRaster.IsEditable = false;
            HistoryCommandBuilder.Current.AddRasters(new[] { _tempRaster });
            Cancel();
		}

		private void Cancel()
		{
			// Passing null also clears the shown Raster through SetRaster.
			SetTempObj(null);
			if (_type == ProjectionTypes.Projection)
			{
				StopProjectioning();
			}
		}

		private void UpdatePropertyGrid()
		{
            var visual = _treeVMFactory.GetViewModel(_raster);

            // The grid marks the raster as temporary only when the shown raster is the one being
            // created.
            PropertyGridVM.SetSelection(visual, _tempRaster == _raster ? VisualAppearenceTypes.IsTempObject : VisualAppearenceTypes.None);
        }

		#region Regular

		/// <summary>
		/// Chooses which two of the cluster's three dimensions become raster X and Y. For
		/// multi-pixel lamps, X is the axis where PixelStep is positive (Y checked first, then Z,
		/// else axis 0) and Y is the larger remaining axis: step.Y &gt; 0 with dims [4,3,2] gives
		/// dimX 1, dimY 0. For one-pixel lamps the smallest dimension is dropped (its first index
		/// on ties) and the rest keep their order: [5,1,3] gives dimX 0, dimY 2. A first instance
		/// that is not an LCLamp leaves temp unchanged.
		/// </summary>
		private void OnCreatingRegularRaster(Raster temp)
		{
            var cl = GetCluster();
            LCLamp lamp = cl.GetInstances().First() as LCLamp;
            if (lamp == null)
            {
                return;
            }
            int pixelCount = lamp.LampDescriptor.AddressMapInfo.LogicalPixelsCount;
			int dimX, dimY;
            // Assumes Dimensions is a List<int> with at least three entries.
            var dim = ((List<int>)cl.Dimensions).ToArray();

            if (pixelCount > 1)
            {
                var step = lamp.PixelStep;
                if (step.Y > 0)
                {
                    dimX = 1;
                    dimY = (dim[0] > dim[2]) ? 0 : 2;
                } else if (step.Z > 0)
                {
                    dimX = 2;
                    dimY = (dim[0] > dim[1]) ? 0 : 1;
                }
                else
                {
                    dimX = 0;
                    dimY = (dim[1] > dim[2]) ? 1 : 2;
                }
			} else
            {
                // 1 пиксель - исключаем наименьшее измерение
                List<int> dimIndex = new List<int>(3) { 0, 1, 2 };

                var dimMin = dim.Min();
                var dimMinIndex = dim.ToList().IndexOf(dimMin);
                dimIndex.RemoveAt(dimMinIndex);
                dimX = dimIndex[0];
                dimY = dimIndex[1];
            }


            // Width is multiplied by pixelCount because a lamp's pixels sit side by side along X.
            temp.DimensionX = dim[dimX] * pixelCount;
			temp.DimensionY = dim[dimY];
			temp.ProjectionMapping = GetRegularMapping(cl, dimX, dimY, pixelCount);
		}

		/// <summary>
		/// Each lamp fills pixelCount neighbouring columns starting at pos[x] * pixelCount in row
		/// pos[y]; with pixelCount 3, pos[x] 2 and pos[y] 5 it gets (6,5), (7,5) and (8,5).
		/// </summary>
		private static IReadOnlyList<LampProjection> GetRegularMapping(LCBaseCluster cl, int x, int y, int pixelCount)
		{
			List<LampProjection> localMapping = new List<LampProjection>();

			foreach (var mapping in cl.GetMapping())
			{
				List<int> pos = mapping.Key;
				var lampProjection = new LampProjection(mapping.Value,0,0);

				for (var r = 0; r < pixelCount; r++)
				{
					var point = new IntPoint(pos[x] * pixelCount + r, pos[y]);
					lampProjection.AddPoint(point);
				}
			
				localMapping.Add(lampProjection);
			}

			return localMapping;
		}

		#endregion Regular

		/// <summary>
		/// RastMan.TempRaster and _tempRaster are set first, so HasTempObject is true at once.
		/// SetRaster and its notifications then run on the calling thread.
		/// </summary>
		private void SetTempObj(Raster temp)
		{
			RastMan.TempRaster = _tempRaster = temp;


            SetRaster(temp);
			
		}

		/// <summary>
		/// Returning early for the same raster avoids attaching the handlers twice; dimension and
		/// projection changes both go to OnProjectionMappingChanged.
		/// </summary>
		private void SetRaster(Raster raster)
		{
			if (Raster == raster)
			{
				return;
			}
			if (Raster != null)
			{
				Raster.DimensionChanged -= OnProjectionMappingChanged;
				Raster.ProjectionChanged -= OnProjectionMappingChanged;
				Raster.RotationChanged -= OnRotationChanged;
			}


			Raster = raster;
			if (Raster != null)
			{
				Raster.DimensionChanged += OnProjectionMappingChanged;
				Raster.ProjectionChanged += OnProjectionMappingChanged;
				Raster.RotationChanged += OnRotationChanged;
			}
			UpdatePropertyGrid();
			NotifyPropertyChanged(nameof(Projection));
            NotifyPropertyChanged(nameof(Raster));
        }

		/// <summary>
		/// Re-raises Raster so bindings re-read the rotated raster.
		/// </summary>
		private void OnRotationChanged(object sender, EventArgs e)
		{
			NotifyPropertyChanged(nameof(Raster));
		}

		private void StartProjectioning(bool isEditable)
		{
			StartProjection?.Invoke(isEditable);
		}

		private void StopProjectioning()
		{
			StopProjection?.Invoke(this, EventArgs.Empty);
		}


		/// <summary>
		/// For a single instance the cluster is the parent of the first transformation object; any
		/// other selection type throws ClusterNotFoundException.
		/// </summary>
		private LCBaseCluster GetCluster()
		{
			if (Selection.Type == SelectionType.Cluster)
			{
                return Selection.GetSingleObject<LCBaseCluster>();
            }
			if (Selection.Type == SelectionType.SingleInstance)
			{
				return Selection.TransformationObjects.First().Parent as LCBaseCluster;
			}
			throw new ClusterNotFoundException();
        }

		private void DimensionChanged(object sender, EventArgs e)
		{
            if (_type == ProjectionTypes.Regular)
			{
				RecreateRegular();
			}
		}

		/// <summary>
		/// Builds a fresh regular raster from the current selection and compares its size with the
		/// shown Raster; if neither side grew, the temp raster just takes the new mapping.
		/// </summary>
		private void RecreateRegular()
		{
			// Нужно сравнить величину xy растра на сколько изменилось

			var newImage = new Raster();
			OnCreatingRegularRaster(newImage);
            
			bool isBiggerX = newImage.DimensionX > Raster.DimensionX;
			bool isBiggerY = newImage.DimensionY > Raster.DimensionY;

			// size stayed the same or reduced
			if (!isBiggerX && !isBiggerY)
            {
				// проекция строится с помощью Dimension xy;так что берется mapping нового растра
                _tempRaster.ProjectionMapping = newImage.ProjectionMapping;
                return;
			}

			// getting bigger on X scale
			if (isBiggerX)
			{
				// deltaX is the whole ratio and restX the remainder; while x is below restX, x
				// advances every second point, then every deltaX points. Old width 4 and new 10
				// give deltaX 2 and restX 2, so points in a row get x 0,0,1,1,2,2,3,3.
				int deltaX = newImage.DimensionX / Raster.DimensionX;
				int restX = newImage.DimensionX % Raster.DimensionX;
				int x = 0;
				int xdelta = 0;
				int restXCnt = 0;
				int restHeight = 0;

				var newMapping = new List<LampProjection>();

				// Rows are ordered by the Y of their first point, and x keeps counting across the
				// lamps of one row until a different Y starts a new row.
				foreach (var line in _tempRaster.ProjectionMapping.OrderBy(x => x.Points.First().Y))
				{
                    // reset because next Y line was selected next

                    if (line.Points.First().Y != restHeight)
					{
                        x = 0;
                        xdelta = 0;
                        restXCnt = 0;
						restHeight = line.Points.First().Y;
					}

                    var newLine = new LampProjection(line.LampId, line.PixelsCount, line.ColorsCount);
                    for (int i = 0; i < line.Points.Count; i++)
					{
						newLine.AddPoint(new IntPoint(x, line.Points[i].Y));

						if (restX > 0 && restX > x)
						{
							restXCnt++;
							if (restXCnt % 2 == 0)
							{
								x++;
							}
                        }
						else
						{
                            xdelta++;
                            if (xdelta % deltaX == 0)
                            {
                                x++;
                            }
                        }
					}

					newMapping.Add(newLine);
				}

				_tempRaster.ProjectionMapping = newMapping;
            }

			// Reads the mapping the X step may have just rewritten, so both stretches combine; y
			// uses the same remainder-then-ratio scheme but advances once per new row, and every
			// point keeps its X.
			if (isBiggerY)
            {
                int deltaY = newImage.DimensionY / Raster.DimensionY;
                int restY = newImage.DimensionY % Raster.DimensionY;
                int y = 0;
                int ydelta = 0;
                int restYCnt = 0;
                int restWidth= 0;

                var newMapping = new List<LampProjection>();
                foreach (var line in _tempRaster.ProjectionMapping.OrderBy(x => x.Points.First().Y))
                {
                    // reset because next Y line was selected next
					if (line.Points.First().Y != restWidth)
                    {
                        if (restY > 0 && restY > y)
                        {
                            restYCnt++;
                            if (restYCnt % 2 == 0)
                            {
                                y++;
                            }
                        } 
						else
                        {
                            ydelta++;
                            if (ydelta % deltaY == 0)
                            {
                                y++;
                            }
                        }
                        restWidth = line.Points.First().Y;
                    }

                    var newLine = new LampProjection(line.LampId, line.PixelsCount, line.ColorsCount);
                    for (int i = 0; i < line.Points.Count; i++)
                    {
                        newLine.AddPoint(new IntPoint(line.Points[i].X, y));
                    }

                    newMapping.Add(newLine);
                }

                _tempRaster.ProjectionMapping = newMapping;
            }
        }

		private void OnProjectionMappingChanged(object sender, EventArgs e)
		{
            // Passing a reference instead of a clone is the fastest solution,
            // but it doesn't notify the property change.
            // To notify the property change, set Raster to null and then to the New Raster value.

            var raster = Raster;
            Raster = null;
            Raster = raster;

            NotifyPropertyChanged(nameof(Raster));
        }

		/// <summary>
		/// During creation, an empty selection is ignored, Regular falls back to Projection if the
		/// selection no longer fits, and projection editing is restarted on a thread-pool thread.
		/// Otherwise the first raster in the selection is shown, or the previous one is kept, and
		/// projection starts read-only if there is a raster.
		/// </summary>
		private async void OnSelectionChanged(object sender, EventArgs e)
		{
			Raster old = Raster;

			// выбрано что-то
			if (HasTempObject())
			{
                if (Selection.Type == SelectionType.None)
				{
					return;
				}

				if (_type == ProjectionTypes.Regular
					&& Selection.Type != SelectionType.Cluster
					&& Selection.Type != SelectionType.SingleInstance)
				{
					SetTypeAsProjection();
				}

				if (_type == ProjectionTypes.Projection)
				{
                    await Task.Run(() => { StartProjectioning(true); });
				}
			}
			else
			{
				// выбирается первый растр. если таковых нет - остается прежний
				Raster newRaster = Selection.Objects.OfType<Raster>().FirstOrDefault();
				if (newRaster == null)
				{
					newRaster = old;
				}

				ToggleFitAfterUpdate?.Invoke(this, EventArgs.Empty);

				SetRaster(newRaster);
                if (newRaster != null)
                {
                    StartProjectioning(false);
                }
			}
		}

		/// <summary>
		/// Keeps the check button and _type in step; used as the fallback whenever Regular cannot
		/// apply.
		/// </summary>
		private void SetTypeAsProjection()
		{
			_projectionBtn.IsChecked = true;
			_type = ProjectionTypes.Projection;
		}
	}
}
