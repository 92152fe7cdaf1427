/*
 * Shows one raster's lamp projections as cells on a grid canvas and lets the user select, drag,
 * rotate, flip, copy, paste and delete them. Redraw rebuilds the cells from
 * CurrentRaster.Projection: it first shifts every point so the smallest X and Y become zero, then
 * creates one NewLampProjection per point and reselects the previously selected lamps by ID. Each
 * edit snapshots OldProjection and changes the points in place. It then moves the touched
 * projections to the end of the list, redraws and records the change through
 * HistoryCommandBuilder, while the static _draggingDimensionChanged flag keeps the raster-changed
 * callback from rebuilding again. OnApplyTemplate must find the template parts before Loaded
 * builds the toolbar commands and wires the canvas events. Selected cells are mirrored into the
 * Selection service as LCLamp objects looked up through Scm.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using AlbeDor.Model;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.CommandBuilder.Commands;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Desktop.WPF.Views.Controls.ZoomAndPanControl;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;


namespace AlbeDor.UI.Desktop.WPF.Views.Controls.NewRasterControl {
	using Control = System.Windows.Controls.Control;
	
	[TemplatePart(Name = "PART_Map", Type = typeof(System.Windows.Controls.Canvas))]
	public class NewRasterControl : Control {
		/// <summary>
		/// Translucent fill of the rubber-band rectangle; frozen in the static constructor so every
		/// instance can share it.
		/// </summary>
		private static readonly System.Windows.Media.Brush RectangleSelectionBrush;
		/// <summary>
		/// Colour of the grid lines drawn by CreateGridBrush.
		/// </summary>
		private static readonly System.Windows.Media.Brush GridBrush;

		/// <summary>
		/// Side of one cell in canvas units; cell coordinates are multiplied by it to get canvas
		/// positions, and drag positions are snapped to multiples of it.
		/// </summary>
		private const int SquareSize = 15;
				
		private System.Windows.Controls.Canvas _canvasMap;
		private System.Windows.Controls.Canvas _arrowcanvas;
		private System.Windows.Controls.ScrollViewer _sv;
		/// <summary>
		/// Every cell built by FillCells, in projection order, so later entries lie above earlier
		/// ones at the same position; backward loops over it meet the topmost cell first.
		/// </summary>
		private readonly List<NewLampProjection> _allCells;
		/// <summary>
		/// Cells currently selected; pushed to the Selection service through
		/// UpdateSelectionFromSelected or direct Selection.Update calls.
		/// </summary>
		private readonly List<NewLampProjection> _selectedCells;
		/// <summary>
		/// Clones taken by CopySelectedProjections; with _itemsToPasteIds they form a clipboard
		/// that lives as long as this control instance.
		/// </summary>
		private readonly List<LampProjection> _itemsToPaste;
		private readonly HashSet<int> _itemsToPasteIds;
		/// <summary>
		/// Last mouse position relative to the scroll viewer during middle-button panning; null
		/// when no pan is running.
		/// </summary>
		private Point? _lastDragPoint;
		/// <summary>
		/// Margin in cells added on every side of the raster, so raster point (0,0) is drawn at
		/// cell (150,150) and cells can be dragged beyond the current bounds.
		/// </summary>
		private readonly int _canvasDelta;

		/// <summary>
		/// Left-button press point in canvas coordinates; set by BeginSelectByRectangle until mouse
		/// up or drop, and a second begin is ignored while it is set.
		/// </summary>
		private Point?  _canvasMouseDownPoint;
		/// <summary>
		/// Read at press time: when true, the rectangle selection takes only the top cell of each
		/// stack.
		/// </summary>
		private bool _selectionRectanglewithshift;
		/// <summary>
		/// True once the pointer has moved past the system drag distance and the rectangle has been
		/// added to the canvas.
		/// </summary>
		private bool _isDrawingSelectionRect;
		private readonly Rectangle _selectionRectangle;

		/// <summary>
		/// Static, so all instances share it: while true, OnRasterParamChanged skips rebuilding;
		/// the edit methods set it around their own Redraw and history call.
		/// </summary>
		private static bool _draggingDimensionChanged;
		/// <summary>
		/// Static request, set by the view model's ToggleFitAfterUpdate event, to zoom to the
		/// content after the next raster change; it is cleared when used.
		/// </summary>
		private static bool _fitafterupdate;

		/// <summary>
		/// Registers the dependency properties; only CurrentRaster has a change callback, so
		/// setting the managers or Selection does not redraw.
		/// </summary>
		static NewRasterControl() {
			RasterManagerProperty = DependencyProperty.Register("RastMan", typeof(RasterManager), typeof(NewRasterControl), new FrameworkPropertyMetadata(default(RasterManager)));
			InteractionServiceProperty = DependencyProperty.Register("InterServ", typeof(IInteractionService), typeof(NewRasterControl), new FrameworkPropertyMetadata(default(IInteractionService)));
			SelectionProperty = DependencyProperty.Register("Selection", typeof(ISelection), typeof(NewRasterControl), new FrameworkPropertyMetadata(default(ISelection)));
			SceneManagerProperty = DependencyProperty.Register("Scm", typeof(SceneManager), typeof(NewRasterControl), new FrameworkPropertyMetadata(default(SceneManager)));
			RasterProperty = DependencyProperty.Register("CurrentRaster",typeof(Raster), typeof(NewRasterControl), new FrameworkPropertyMetadata(null, OnRasterParamChanged));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(NewRasterControl),new FrameworkPropertyMetadata(typeof(NewRasterControl)));

			RectangleSelectionBrush = new SolidColorBrush(Color.FromArgb(100, 173, 214, 255));
			RectangleSelectionBrush.Freeze();

			GridBrush = new SolidColorBrush(Color.FromRgb(51, 51, 51));
			GridBrush.Freeze();
		}

		public NewRasterControl()
			{
			Loaded += NewRasterControlLoaded;
			Unloaded += NewRasterControl_Unloaded;
			// Each data context change adds a new PropertyChanged handler. When the view model
			// raises SelectAll as true, every cell is selected and the flag is set back to false;
			// that raises the event again, but the check then fails, so it does not loop.
			DataContextChanged += (o, e) => {
				object dataContext = DataContext;
				if (dataContext is RasterEditorViewModel notifier) {
					notifier.PropertyChanged += (s, a) => {
						if (a.PropertyName == nameof(RasterEditorViewModel.SelectAll)) {
							if (notifier.SelectAll) {
								SelectAll();
								notifier.SelectAll = false;
							}
						}
					};
				}
			};
			_allCells = new List<NewLampProjection>();
			_selectedCells = new List<NewLampProjection>();
			_itemsToPaste = new List<LampProjection>();
			_itemsToPasteIds = new HashSet<int>();
			_oldselectedIds = new HashSet<int>();
			_margin = new Thickness(0);
			// 150 cells of margin; with SquareSize 15 that is 2250 canvas units before raster cell
			// 0.
			_canvasDelta = 150;
			_fitafterupdate = false;
			// One rectangle is reused for every rubber-band selection; it is added to the canvas
			// when dragging starts and removed on mouse up.
			_selectionRectangle = new Rectangle { Fill = RectangleSelectionBrush };

		}

		/// <summary>
		/// Toolbar buttons built by CreateCommands on Loaded; the setter only replaces the field
		/// and does not touch the toolbar's ItemsSource.
		/// </summary>
		ObservableCollection<BaseButtonVM> _menuVM;
		public ObservableCollection<BaseButtonVM> MenuVM
		{
			get { return _menuVM; }
			set { _menuVM = value; }
		}
		#region properties

		public static readonly DependencyProperty RasterManagerProperty;

		public RasterManager RastMan
		{
			get { return (RasterManager)GetValue(RasterManagerProperty); }
			set { SetValue(RasterManagerProperty, value); }
		}
		
		public static readonly DependencyProperty InteractionServiceProperty;

		public IInteractionService InterServ
		{
			get { return (IInteractionService)GetValue(InteractionServiceProperty); }
			set { SetValue(InteractionServiceProperty, value); }
		}
		public static readonly DependencyProperty SelectionProperty;

		public ISelection Selection
		{
			get { return (ISelection)GetValue(SelectionProperty); }
			set { SetValue(SelectionProperty, value); }
		}
		public static readonly DependencyProperty SceneManagerProperty;

		public SceneManager Scm
		{
			get { return (SceneManager)GetValue(SceneManagerProperty); }
			set { SetValue(SceneManagerProperty, value); }
		}
		public static readonly DependencyProperty RasterProperty;

		public Raster CurrentRaster
		{
			get { return (Raster)GetValue(RasterProperty); }
			set { SetValue(RasterProperty, value); }
		}

		/// <summary>
		/// Runs when CurrentRaster changes: drops the selection and rebuilds all cells, then zooms
		/// to the content if a fit was requested. Returns at once while an edit in this class holds
		/// _draggingDimensionChanged, because that edit redraws on its own.
		/// </summary>
		private static void OnRasterParamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if (_draggingDimensionChanged) {
				return;
			}
			NewRasterControl control = d as NewRasterControl;
			if (control == null) {
				return;
			}
			if (e.Property == RasterProperty) {
						
				// Cleared first so that RecalculateRaster inside Redraw finds no old lamp IDs to
				// carry over to the new raster.
				control._selectedCells.Clear();
				control.ClearCells();
				control.Redraw(false);
				if (_fitafterupdate)
				{
					_fitafterupdate = false;
					control.FitToRaster();
				}
			}
		}
		#endregion

		#region overrides
		
		private CustomToolbar _menu;
		private AlbeDor.UI.Desktop.WPF.Views.Controls.ZoomAndPanControl.ZoomAndPanControl _zoomandpancontrol;
		/// <summary>
		/// Looks up template children by name. If RasterMap is missing it stops early and leaves
		/// the zoom control and scroll viewer null; event subscription then does nothing, because
		/// it also checks _canvasMap.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			_menu = GetTemplateChild("menu") as CustomToolbar;
			_canvasMap =  GetTemplateChild("RasterMap") as Canvas;
			_arrowcanvas = GetTemplateChild("ArrowCanvas") as Canvas;
			if (_canvasMap == null) {
				return;
			}

			if (DataContext is RasterEditorViewModel vm) {
				// Subscribed here, so the fit request only works when the view model is already
				// the data context when the template is applied.
				vm.ToggleFitAfterUpdate += ModelOnToggleFitAfterUpdate;
			}
			DrawArrows();
			// Tiled grid brush whose tile size equals SquareSize, so the lines fall on the cell
			// borders.
			_canvasMap.Background = CreateGridBrush();
			_zoomandpancontrol = GetTemplateChild("zoomAndPanControl") as AlbeDor.UI.Desktop.WPF.Views.Controls.ZoomAndPanControl.ZoomAndPanControl;
			_sv = GetTemplateChild("scrollViewer") as ScrollViewer;			
		}
		
		private void ModelOnToggleFitAfterUpdate(object sender, EventArgs e) {
			_fitafterupdate = true;
		}

		#endregion
		
		#region canvas events
	
		/// <summary>
		/// Accepts drags carrying NewLampProjection data with a Move effect; any other data gets
		/// None.
		/// </summary>
		private void CanvasMap_DragEnter(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent(nameof(NewLampProjection))) {
				e.Effects = DragDropEffects.Move;
				e.Handled = true;
			}
			else {
				e.Effects = DragDropEffects.None;
			}
		}

		/// <summary>
		/// A drop also ends any pending rectangle press, so the next mouse down starts fresh.
		/// </summary>
		private void CanvasMap_Drop(object sender, DragEventArgs e) {
			_canvasMouseDownPoint = null;
			_canvasMap.ReleaseMouseCapture();
		}

		/// <summary>
		/// The middle button pans, moving the content offset against the pointer: moving right by
		/// 10 units lowers ContentOffsetX by 10, so the content follows the mouse. Otherwise, once
		/// a left press is recorded, it either resizes the rubber band or starts it after the
		/// pointer has moved far enough.
		/// </summary>
		private void CanvasMap_MouseMove(object sender, MouseEventArgs e) {
			if (Mouse.MiddleButton == MouseButtonState.Pressed) {
				if (_lastDragPoint.HasValue) {
					Point posNow = e.GetPosition(_sv);
					double dX = posNow.X - _lastDragPoint.Value.X;
					double dY = posNow.Y - _lastDragPoint.Value.Y;
					_lastDragPoint = posNow;
					_zoomandpancontrol.ContentOffsetX -= dX;
					_zoomandpancontrol.ContentOffsetY -= dY;
				}
				return;
			}
			if (!_canvasMouseDownPoint.HasValue)return;
			
			Point curContentMousePoint = e.GetPosition(_canvasMap);
			if (_isDrawingSelectionRect) {
				UpdateSelectionRect(_canvasMouseDownPoint.Value, curContentMousePoint);
			}
			else {
				Vector dragVector = curContentMousePoint - _canvasMouseDownPoint.Value;
				double dragDistance = Math.Abs(dragVector.Length);
				// Exceeding either system threshold starts the rectangle, so small jitter during a
				// plain click does not.
				if (dragDistance > SystemParameters.MinimumHorizontalDragDistance || dragDistance > SystemParameters.MinimumVerticalDragDistance) {
					_isDrawingSelectionRect = true;
					_canvasMap.Children.Add(_selectionRectangle);
					UpdateSelectionRect(_canvasMouseDownPoint.Value, curContentMousePoint);
				}
			}
		}

		/// <summary>
		/// Ignored unless the element that raised the event is a Canvas. Ends panning and finishes
		/// a rectangle selection, then releases capture and removes the rectangle even if it was
		/// never added.
		/// </summary>
		private void CanvasMap_MouseUp(object sender, MouseButtonEventArgs e) {
			if (!(e.OriginalSource is System.Windows.Controls.Canvas)) {
				return;
			}
			if (e.ChangedButton == MouseButton.Middle) {
				_lastDragPoint = null;
				_canvasMap.ReleaseMouseCapture();
			}	
			if (_isDrawingSelectionRect) {
				_isDrawingSelectionRect = false;
				SelectByRectangle();
			}
			if (_canvasMouseDownPoint.HasValue) {
				_canvasMouseDownPoint = null;
				_canvasMap.ReleaseMouseCapture();
			}
			_canvasMap.Children.Remove(_selectionRectangle);
		}
		
		#endregion

		#region lampprojections
				
		/// <summary>
		/// Locked cells are ignored. Ctrl on a normal cell adds its position to the selection.
		/// Clicking a position that is already selected deselects every selected cell there; any
		/// other click replaces the selection with that position. Shift limits the pick to the
		/// topmost cell of the stack.
		/// </summary>
		private void NewLampProjection_Clicked(NewLampProjection nlp) {
			if (nlp.State == NewLampProjection.States.Locked) {
				return;
			}
			bool shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
			
			if (_selectedCells.Count > 0) {
				// Compared by position, not identity, so any selected cell on the same spot counts
				// as a hit.
				bool notSelected = _selectedCells.All(a => a.CellPosition != nlp.CellPosition);
				if (notSelected) {
					if (nlp.State == NewLampProjection.States.Normal) {
						if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
							SelectByCellPosition(nlp.CellPosition, shift);
							return;
						}
					}
					UnselectAll();
					SelectByCellPosition(nlp.CellPosition, shift);
				}
				else {
					UnSelectByCellPosition(nlp.CellPosition);
				}
			} else {
				if (nlp.State == NewLampProjection.States.Normal) {
					if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
						SelectByCellPosition(nlp.CellPosition, shift);
						return;
					}
				}
				// With no tracked selection, a cell still marked Selected is deselected by lamp
				// ID, which clears all cells of that lamp.
				if (nlp.State == NewLampProjection.States.Selected || _selectedCells.Any(a => a.CellPosition == nlp.CellPosition)) {
					UnSelectByCellId(nlp.LampId);
				} else {					
					UnselectAll();
					SelectByCellPosition(nlp.CellPosition, shift);
				}
			}
		}

		/// <summary>
		/// Previews a move of every selected cell by the drag vector, snapped to the grid. Example:
		/// a cell at 2250 moved by 22 gives 2272; 2272/15 ≈ 151.47 rounds to 151, so the temporary
		/// position is 2265. The projection data does not change until the drop.
		/// </summary>
		private void NewLampProjection_Drag(NewLampProjection nlp, Point point, Vector vector) {
			foreach (NewLampProjection item in _selectedCells) {
				item.State = NewLampProjection.States.DragAndDrop;
				Point newPointOnCanvas = item.GetCellPositionOnCanvas();
				newPointOnCanvas.X += vector.X;
				newPointOnCanvas.Y += vector.Y;
				newPointOnCanvas.X = Math.Round(newPointOnCanvas.X / SquareSize) * SquareSize;
				newPointOnCanvas.Y = Math.Round(newPointOnCanvas.Y / SquareSize) * SquareSize;
				item.TempPoint = newPointOnCanvas;
				item.MoveTempCell();
			}
		}

		/// <summary>
		/// Commits a drag: writes each dragged cell's new raster point and moves the touched
		/// projections to the end of the list so they draw on top. It then redraws with scroll
		/// correction and records a Move entry, using the size that Redraw computed.
		/// </summary>
		private void NewLampProjection_Drop(NewLampProjection nlp, Point point) {
			CurrentRaster.OldProjection =  CurrentRaster.Projection.Clone();
			List<int> indexstoswap = new List<int>();
			foreach (NewLampProjection item in _selectedCells) {
				indexstoswap.Add(item.IndexInProjection);
				DropNLP(item);
			}
			// Descending order keeps the remaining indexes valid while items are removed, and
			// Distinct drops repeats from projections with several points. Appending puts them
			// last, so FillCells makes them the top of their stacks.
			IOrderedEnumerable<int>  orderedindexes = indexstoswap.OrderByDescending(x => x);
			
			foreach (int index in orderedindexes.Distinct()) {
				LampProjection projection = CurrentRaster.Projection[index];
				CurrentRaster.Projection.RemoveAt(index);
				CurrentRaster.Projection.Add(projection);
			}
			// Set after the list edits and held through Redraw and ChangeRaster, so the
			// raster-changed callback does not rebuild a second time.
			_draggingDimensionChanged = true;
			IReadOnlyList<LampProjection> newProjection = CurrentRaster.Projection;
			Redraw(true);
			HistoryCommandBuilder.Current.ChangeRaster(CurrentRaster, _newrasterwidth, _newrasterheight, newProjection, false, RasterChanges.Move);
			_draggingDimensionChanged = false;
		}

		/// <summary>
		/// Only cells in the DragAndDrop state are written back. Example: TempPoint X 2295 gives
		/// cell 153; subtracting the 150 margin stores raster X 3 in the point at NumInMultipoint.
		/// </summary>
		private void DropNLP(NewLampProjection item) {
			if (item.State == NewLampProjection.States.DragAndDrop) {
				Point cellPosition = new Point(item.TempPoint.X / SquareSize, item.TempPoint.Y / SquareSize);
				Point rasterPoint = ConvertPointToSaveInRaster(cellPosition);
				item.Data.Points[item.NumInMultipoint] = new IntPoint((int) rasterPoint.X, (int) rasterPoint.Y);
				item.CellPosition = cellPosition;
				item.ClearTempMoveCellsAndLabel();
				item.Redraw();
			}
		}

		/// <summary>
		/// Sets every Selected cell back to Normal and empties the tracked list. The Selection
		/// service is cleared only when cells exist and the raster is not editable.
		/// </summary>
		private void UnselectAll() {
			if (_allCells.Count > 0) {
				if (CurrentRaster != null && !CurrentRaster.IsEditable) {
					Selection.Clear();
				}
			}
			foreach (NewLampProjection item in _allCells) {
				if (item.State == NewLampProjection.States.Selected) {
					item.State = NewLampProjection.States.Normal;
					item.Redraw();
				}
			}
			_selectedCells.Clear();
		}

		#endregion
		
		#region control events

		// selects all by cellposition, for multiple selecting inside one raster
		private void SelectByCellPosition(Point cellPosition, bool isshift) {
			// Walks from the end, so the topmost cell on the spot is found first, and with shift
			// only that one is taken. SelectByCellID then widens the collected lamp IDs to every
			// cell of those lamps.
			var selectedIDs = new HashSet<int>();
			for (int i = _allCells.Count - 1; i >= 0; i--) {
				NewLampProjection item = _allCells[i];
				if (item.CellPosition == cellPosition) {
					selectedIDs.Add(item.LampId);
					item.State = NewLampProjection.States.Selected;
					item.Redraw();
					if (isshift) {
						break;
					}
				}
			}
			SelectByCellID(selectedIDs);
		}
		
		// one selection one lamp in raster
		private void SelectByCellID(int id) {
			// Adds every cell of the lamp to the tracked list and replaces the Selection service
			// content with that one lamp; states change without a redraw.
			List<LCLamp> lamps = new List<LCLamp>();
			for (int i = _allCells.Count - 1; i >= 0; i--) {
				NewLampProjection item = _allCells[i];
				if (item.LampId == id) {
					_selectedCells.Add(item);
					item.State = NewLampProjection.States.Selected;
				}
			}
			if (Scm.GetLCObjectById(id) is LCLamp lcl) {
				lamps.Add(lcl);
			}
			Selection.Update(lamps, SelectionOption.New);
		}

		/// <summary>
		/// Marks all cells, replaces the tracked list and pushes the lamps to Selection; cells are
		/// not redrawn here.
		/// </summary>
		private void SelectAll() {
			_allCells.ForEach(x => x.State = NewLampProjection.States.Selected);
			_selectedCells.Clear();
			_selectedCells.AddRange(_allCells);
			UpdateSelectionFromSelected();
		}
		
		// one selection many cells in raster
		private void SelectByCellID(HashSet<int> ids) {			
			// An empty set leaves both the cells and the Selection service unchanged.
			if (ids.Count == 0) {
				return;
			}
			for (int i = _allCells.Count - 1; i >= 0; i--) {
				NewLampProjection item = _allCells[i];
				if (ids.Contains(item.LampId)) {
					item.State = NewLampProjection.States.Selected;
					// The Contains check keeps a cell from being listed twice when its lamp is
					// selected again.
					if (!_selectedCells.Contains(item)) {
						_selectedCells.Add(item);
					}
				}
			}
			UpdateSelectionFromSelected();

		}

		// many selections
		private void UnSelectByCellPosition(Point cellPosition) {
			// Copied with ToList because UnSelectByCellId removes items from _selectedCells while
			// this loop runs.
			var toremove = _selectedCells.Where(w => w.CellPosition == cellPosition).ToList();
			foreach (var item in toremove) {
				UnSelectByCellId(item.LampId);
			}
		}

		private void UpdateSelectionFromSelected() {
			// A HashSet, so a lamp with several cells is reported once; IDs that Scm does not
			// resolve to an LCLamp are skipped.
			HashSet<LCLamp> lamps = new HashSet<LCLamp>();
			for (int i = _selectedCells.Count - 1; i >= 0; i--) {
				NewLampProjection item = _selectedCells[i];
				if (Scm.GetLCObjectById(item.LampId) is LCLamp lcl) {
					lamps.Add(lcl);
				}
			}
			Selection.Update(lamps, SelectionOption.New);
		}

		/// <summary>
		/// Clears every cell of the lamp, then rebuilds the Selection service from the cells still
		/// selected; cells are not redrawn here.
		/// </summary>
		private void UnSelectByCellId(int id) {
			for (int i = _allCells.Count - 1; i >= 0; i--) {
				NewLampProjection item = _allCells[i];	
				if (item.LampId == id) {
					_selectedCells.Remove(item);
					item.State = NewLampProjection.States.Normal;
				}
			}
			List<LCLamp> lamps = new List<LCLamp>();
			for (int i = _selectedCells.Count - 1; i >= 0; i--) {
				NewLampProjection item = _selectedCells[i];
				if (Scm.GetLCObjectById(item.LampId) is LCLamp lcl) {
					lamps.Add(lcl);
				}
			}
			Selection.Update(lamps, SelectionOption.New);
		}

		#endregion
		
		/// <summary>
		/// The order matters: the toolbar needs _menu from the template, Redraw needs the canvas,
		/// and the events are wired last.
		/// </summary>
		private void NewRasterControlLoaded(object sender, RoutedEventArgs e) {
			CreateCommands();
			Redraw(false);
			SubscribeCanvasEvents();
		}

		/// <summary>
		/// Each button pairs an action with a can-execute check. Rotate and flip need a raster that
		/// is not editable, copy and delete need a selection, paste needs clipboard content and fit
		/// needs at least one cell.
		/// </summary>
		private void CreateCommands()
		{
			_menuVM = new ObservableCollection<BaseButtonVM>();
			
			_menuVM.Add(new ButtonVM(AlbeDor.UI.Strings.Resources.RotateLeft,ToolbarIcons.RotateLeft, _ => {  RotateNlp(false); } , CanFlipOrRotate)
			{SeparatorId = 2 });
			_menuVM.Add(new ButtonVM(AlbeDor.UI.Strings.Resources.RotateRight, ToolbarIcons.RotateRight, _ => {  RotateNlp(true); } ,CanFlipOrRotate)
			{
				SeparatorId = 2
			});
			_menuVM.Add(new ButtonVM(AlbeDor.UI.Strings.Resources.ZoomToSelection, ToolbarIcons.ZoomToSelect, _ => { FitToRaster(); },CanFit)
			{
				SeparatorId = 2
			});
			_menuVM.Add(new ButtonVM(AlbeDor.UI.Strings.Resources.FlipVertical, ToolbarIcons.FlipVertical, _ => {FlipNlp(false); }  , CanFlipOrRotate)
			{
				SeparatorId = 2
			});
			_menuVM.Add(new ButtonVM(AlbeDor.UI.Strings.Resources.FlipHorizontal, ToolbarIcons.FlipHorizontal, _ => { FlipNlp(true); }  , CanFlipOrRotate)
			{
				SeparatorId = 2
			});
			_menuVM.Add(new ButtonVM(AlbeDor.UI.Strings.Resources.Copy, ToolbarIcons.Copy, _ => CopySelectedProjections() , CanCopy)
			{
				SeparatorId = 2
			});
			_menuVM.Add(new ButtonVM(AlbeDor.UI.Strings.Resources.Paste, ToolbarIcons.Paste, _ => PasteProjectionsFromAnotherRaster() , CanPaste)
			{
				SeparatorId = 2
			});
			_menuVM.Add(new ButtonVM(AlbeDor.UI.Strings.Resources.DeleteSelected, ToolbarIcons.Delete, _ => DeleteSelectedProjections() , CanDelete)
			{
				SeparatorId = 2
			});
			// Requires the "menu" template part; CreateCommands runs on every Loaded and replaces
			// the list each time.
			_menu.ItemsSource = _menuVM;
		}

		#region can command
		private bool CanFit(object obj) {
			return _allCells.Count > 0;
		}
	
		#endregion

		private void NewRasterControl_Unloaded(object sender, RoutedEventArgs e) {
			UnSubscribeCanvasEvents();
		}
		

		#region  events
		
		private void SubscribeCanvasEvents() {
			// Removing the handlers first keeps them from being added twice when Loaded fires
			// again.
			UnSubscribeCanvasEvents();
			if (_canvasMap == null) {
				return;
			}
			// Registered with handledEventsToo, so the wheel still zooms when a child has already
			// handled the event.
			_zoomandpancontrol.AddHandler(PreviewMouseWheelEvent, new RoutedEventHandler(Zoom_OnMouseWheel), true);
			_canvasMap.MouseMove += CanvasMap_MouseMove;
			_canvasMap.Drop += CanvasMap_Drop;
			_canvasMap.DragEnter += CanvasMap_DragEnter;
			_canvasMap.MouseDown += _canvasMap_MouseDown;
			_canvasMap.MouseUp += CanvasMap_MouseUp;
		}

		/// <summary>
		/// Each wheel event changes the scale by a fixed 0.01 about the pointer, whatever the size
		/// of Delta; a zero delta does nothing.
		/// </summary>
		private void Zoom_OnMouseWheel(object sender, RoutedEventArgs e) {
			if (e is MouseWheelEventArgs mw) {
				if (mw.Delta > 0) {
					Point curContentMousePoint = mw.GetPosition(_canvasMap);
					_zoomandpancontrol.ZoomAboutPoint(_zoomandpancontrol.ContentScale + 0.01, curContentMousePoint);
				}
				if (mw.Delta < 0) {
					Point curContentMousePoint = mw.GetPosition(_canvasMap);
					_zoomandpancontrol.ZoomAboutPoint(_zoomandpancontrol.ContentScale - 0.01, curContentMousePoint);
				}	
			}
		}

		/// <summary>
		/// A middle press starts panning only inside the viewport, not on the scroll bars. A left
		/// press starts a possible rectangle selection.
		/// </summary>
		private void _canvasMap_MouseDown(object sender, MouseButtonEventArgs e) {
			if (e.ChangedButton == MouseButton.Middle) {
				Point mouseDown = e.GetPosition(_sv);
				if (mouseDown.X <= _sv.ViewportWidth && mouseDown.Y < _sv.ViewportHeight) {
					_lastDragPoint = mouseDown;
					_canvasMap.CaptureMouse();
				}
			}
			if (e.ChangedButton == MouseButton.Left) {
				BeginSelectByRectangle(e.GetPosition(_canvasMap));
			}
		}

		private void UnSubscribeCanvasEvents() {
			if (_canvasMap == null) {
				return;
			}
			// A new delegate for the same method and target compares equal, so this removes the
			// handler added in SubscribeCanvasEvents.
			_zoomandpancontrol.RemoveHandler(PreviewMouseWheelEvent, new RoutedEventHandler(Zoom_OnMouseWheel));
			_canvasMap.MouseMove -= CanvasMap_MouseMove;
			_canvasMap.Drop -= CanvasMap_Drop;
			_canvasMap.DragEnter -= CanvasMap_DragEnter;
			_canvasMap.MouseDown -= _canvasMap_MouseDown;
			_canvasMap.MouseUp -= CanvasMap_MouseUp;
		}
		
		/// <summary>
		/// Hooked for each cell built in FillCells and unhooked in ClearCells, so discarded cells
		/// stop calling into this control.
		/// </summary>
		private void SubscribeOnLampProjectionEvents(NewLampProjection nlp) {
			nlp.Clicked += NewLampProjection_Clicked;
			nlp.Drag += NewLampProjection_Drag;
			nlp.DropEnd += NewLampProjection_Drop;
		}
		
		private void UnsubscribeFromLampProjectionEvents(NewLampProjection nlp) {
			nlp.Clicked -= NewLampProjection_Clicked;
			nlp.Drag -= NewLampProjection_Drag;
			nlp.DropEnd -= NewLampProjection_Drop;
		}

		#endregion

		#region draw functions

		/// <summary>
		/// One cell-sized tile with a 1-unit outline; tiled in absolute units, it draws the grid
		/// across the whole canvas.
		/// </summary>
		private static Brush CreateGridBrush()
		{
// 1.1  Прямоугольник одной ячейки
			Rect cellRect = new Rect(0, 0, SquareSize, SquareSize);

// 1.2  DrawingBrush с тайловой раскладкой
			System.Windows.Media.DrawingBrush brush = new System.Windows.Media.DrawingBrush
			{
				Stretch      = Stretch.None,
				TileMode     = TileMode.Tile,
				Viewport     = cellRect,
				ViewportUnits = BrushMappingMode.Absolute,
				Drawing      = new GeometryDrawing
				{
					Pen      = new Pen(GridBrush, 1),

					Geometry = new RectangleGeometry(cellRect)
				}
			};
			brush.Freeze();
			return brush;
		}
		/// <summary>
		/// Rebuilds the cells from CurrentRaster. When points exist it normalises the coordinates,
		/// creates the cells and reselects the earlier lamps; when asked, it also shifts the scroll
		/// so the content stays in place. An empty projection only clears the selection, and a null
		/// one leaves the canvas empty.
		/// </summary>
		private void Redraw(bool needmovetozero) {
			
			if (_canvasMap == null || CurrentRaster == null) {
				return;
			}
			ClearCells();
			if (CurrentRaster.Projection != null) {
				if (CurrentRaster.Projection?.Count != 0) {
					RecalculateRaster();
					FillCells();
					RestoreOldSelectedIDs();
					if (needmovetozero) {
						FixScrollOffsetAfterMoving();
					}
				} else {
					_selectedCells.Clear();
				}
			}	
		}

		/// <summary>
		/// Converts raster coordinates to cell coordinates by adding the margin: (3,2) becomes
		/// (153,152).
		/// </summary>
		private Point ConvertPointToDraw(IntPoint point) {
			return new Point(point.X + _canvasDelta, point.Y + _canvasDelta);
		}

		private Point ConvertPointToSaveInRaster(Point point) {
			return new Point(point.X - _canvasDelta, point.Y - _canvasDelta);
		}

		/// <summary>
		/// Also removes every child from the map canvas, including the selection rectangle if it is
		/// present.
		/// </summary>
		private void ClearCells() {
			foreach (NewLampProjection item in _allCells) {
				item.Clear();
				UnsubscribeFromLampProjectionEvents(item);
			}
			_allCells.Clear();
			_canvasMap.Children.Clear();
		}

		/// <summary>
		/// Builds the cells between BeginInit and EndInit so layout runs once, and the finally
		/// block always ends the batch. Each point of a projection gets its own cell carrying the
		/// projection index and the point number.
		/// </summary>
		private void FillCells() {
			if (CurrentRaster == null || CurrentRaster.DimensionX == 0 || CurrentRaster.DimensionY == 0) {
				return;
			}
			Raster cw = CurrentRaster;
			var sw = System.Diagnostics.Stopwatch.StartNew();
			_canvasMap.BeginInit();
			try {
				SetCanvasSize();
				if (cw != null && cw.Projection.Count != 0) {
					// Last cell written at each position; after the loop these are marked
					// TopInStack.
					Dictionary<Point, NewLampProjection> topcells = new Dictionary<Point, NewLampProjection>();
					for (int i = 0; i < cw.Projection.Count; i++) {
						LampProjection item = cw.Projection[i];
						if (item.Points.Count == 0) {
							NLog.LogManager.GetCurrentClassLogger().Error("no lamp in projectction");
							continue;
						}
						for (int j = 0; j < item.Points.Count; j++) {
							Point countvector = new Point(item.Points[j].X + _canvasDelta, item.Points[j].Y + _canvasDelta);
							int intersectedLampsCount = 0;
							if (topcells.TryGetValue(countvector, out NewLampProjection previous)) {
								// Counts the cells beneath this one: the first at a spot gets 0,
								// the next 1, and so on.
								intersectedLampsCount = previous.IntersectedLampsCount + 1;
							}
							NewLampProjection nlp = new NewLampProjection( Scm, _canvasMap, i, ref item, countvector, SquareSize, intersectedLampsCount, cw.IsEditable, item.LampId, j);
							topcells[countvector] = nlp;
							_allCells.Add(nlp);
							SubscribeOnLampProjectionEvents(nlp);
							nlp.Redraw();
						}
					}
					foreach (NewLampProjection top in topcells.Values) {
						top.TopInStack = true;
					}
				} else {
					ClearCells();
				}
			}
			finally {
				_canvasMap.EndInit();
				_zoomandpancontrol.InvalidateMeasure();
			}
			sw.Stop();
			var elapsed = sw.Elapsed;
		}

		/// <summary>
		/// The canvas holds the raster plus the margin on both sides: DimensionX 10 gives (10 +
		/// 300) × 15 = 4650 units of width.
		/// </summary>
		private void SetCanvasSize() {
			_canvasMap.Width = (CurrentRaster.DimensionX + _canvasDelta * 2) * SquareSize;
			_canvasMap.Height = (CurrentRaster.DimensionY + _canvasDelta * 2) * SquareSize;
		}
		
		private bool CanFlipOrRotate(object obj) {
			return CurrentRaster != null && !CurrentRaster.IsEditable;
		}
		
		private bool CanDelete(object obj) {
			return _selectedCells.Count > 0;
		}
		
		int clockWise;
		/// <summary>
		/// Rotates the selected points a quarter turn about the integer centre of their bounds;
		/// with no selection, everything is selected first. Example, clockwise, with X 2..5 and Y
		/// 1..4: the centre is (3,2), and point (5,1) has relative X 2, so new X = -(1-2)+3 = 4 and
		/// new Y = 2+2 = 4.
		/// </summary>
		private void RotateNlp(bool clockwise) {
			// Kept in a field for FixScrollOffsetAfterMoving, which reads it after Redraw and sets
			// it back to zero.
			clockWise = clockwise ? +1 : -1;
			int a = clockwise ? 1 : -1;
			_draggingDimensionChanged = true;
			CurrentRaster.OldProjection = CurrentRaster.Projection.Clone();

			if (_selectedCells.Count == 0) {
				SelectAll();
			}

			List<int> indexstoswap = new List<int>();
			int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
			HashSet<int> idstoselect = new HashSet<int>();

			foreach (NewLampProjection item in _selectedCells) {
				indexstoswap.Add(item.IndexInProjection);
				idstoselect.Add(item.LampId);
				IntPoint point = item.Data.Points[item.NumInMultipoint];
				
				minX = Math.Min(minX, point.X);
				minY = Math.Min(minY, point.Y);
				maxX = Math.Max(maxX, point.X);
				maxY = Math.Max(maxY, point.Y);
			}

			int centerX = minX + (maxX - minX) / 2;
			int centerY = minY + (maxY - minY) / 2;

			foreach (NewLampProjection item in _selectedCells) {
				// CellPosition minus the margin gives the same raster point as Data.Points,
				// because both come from the normalised points.
				Point centerrelativevector = ConvertPointToSaveInRaster(item.CellPosition);
				
				int relativeX = (int)centerrelativevector.X - centerX;
				int newX = -((int)centerrelativevector.Y - centerY) * a + centerX;
				
				int newY = relativeX * a + centerY;
				
				item.Data.Points[item.NumInMultipoint] = new IntPoint(newX, newY);
			}
			
			IOrderedEnumerable<int>  orderedindexes = indexstoswap.OrderByDescending(x => x);
			
			foreach (int index in orderedindexes.Distinct()) {
				LampProjection projection = CurrentRaster.Projection[index];
				CurrentRaster.Projection.RemoveAt(index);
				CurrentRaster.Projection.Add(projection);
			}
			IReadOnlyList<LampProjection> newProjection = CurrentRaster.Projection;
			Redraw(true);
			HistoryCommandBuilder.Current.ChangeRaster(CurrentRaster, _newrasterwidth, _newrasterheight, newProjection, false, RasterChanges.Rotate);
			// Recomputed from the raster's dimensions after the history call.
			SetCanvasSize();
			_draggingDimensionChanged = false;
		}
		
		

		/// <summary>
		/// Mirrors the selected points inside their bounding box. Example, horizontal, with X 2..5:
		/// a point at 3 becomes 5 - (3 - 2) = 4 and Y stays. The list is reordered the same way as
		/// after a drag.
		/// </summary>
		private void FlipNlp(bool horizontal) {
			_draggingDimensionChanged = true;
			CurrentRaster.OldProjection = CurrentRaster.Projection.Clone();

			if (_selectedCells.Count == 0) {
				SelectAll();
			}

			int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;

			HashSet<int> idstoselect = new HashSet<int>();
			List<int> indexstoswap = new List<int>();
			foreach (NewLampProjection item in _selectedCells) {
				indexstoswap.Add(item.IndexInProjection);
				idstoselect.Add(item.LampId);
				IntPoint point = item.Data.Points[item.NumInMultipoint];
				
				minX = Math.Min(minX, point.X);
				minY = Math.Min(minY, point.Y);
				maxX = Math.Max(maxX, point.X);
				maxY = Math.Max(maxY, point.Y);
			}

			foreach (NewLampProjection item in _selectedCells) {
				IntPoint point = item.Data.Points[item.NumInMultipoint];
				int newX;
				int newY;
				if (horizontal) {
					newX = maxX - (point.X - minX);
					newY = point.Y;
				} else {
					newY = maxY - (point.Y - minY);
					newX = point.X;
				}
				item.Data.Points[item.NumInMultipoint] = new IntPoint(newX, newY);
			}

		
			IOrderedEnumerable<int>  orderedindexes = indexstoswap.OrderByDescending(x => x);
			
			foreach (int index in orderedindexes.Distinct()) {
				LampProjection projection = CurrentRaster.Projection[index];
				CurrentRaster.Projection.RemoveAt(index);
				CurrentRaster.Projection.Add(projection);
			}
			IReadOnlyList<LampProjection> newProjection = CurrentRaster.Projection;
			// The selection is cleared before Redraw so none is carried over; the same lamps are
			// reselected after the history call.
			UnselectAll();
			Redraw(false);

			HistoryCommandBuilder.Current.ChangeRaster(CurrentRaster, _newrasterwidth, _newrasterheight, newProjection, false, RasterChanges.Flip);
			SelectByCellID(idstoselect);
			_draggingDimensionChanged = false;
		}

		#endregion

	
		#region for recalculating raster on new positions 

		/// <summary>
		/// Shift and size found by RecalculateRaster; FixScrollOffsetAfterMoving reads the shift,
		/// and the size is passed to ChangeRaster.
		/// </summary>
		int _minx;
		int _miny;
		int _newrasterwidth;
		int _newrasterheight;
		
		/// <summary>
		/// Moves all points so the smallest X and Y become zero and stores the new size. Example: X
		/// from 3 to 7 becomes 0 to 4, width 7 - 3 + 1 = 5. It also saves the selected lamp IDs,
		/// because FillCells will create new cell objects.
		/// </summary>
		private void RecalculateRaster() {
			_minx = int.MaxValue;
			_miny = int.MaxValue;
			int maxx = int.MinValue;
			int maxy = int.MinValue;
			
			foreach (LampProjection item in CurrentRaster.Projection) {
				if (item.Points.Count == 0) {
					NLog.LogManager.GetCurrentClassLogger().Error("no lamp in projectction");
					continue;
				}
				for (int j = 0; j < item.Points.Count; j++) {
					IntPoint countvector = item.Points[j];
					_minx = Math.Min(_minx, countvector.X);
					_miny = Math.Min(_miny, countvector.Y);
					maxx = Math.Max(maxx, countvector.X);
					maxy = Math.Max(maxy, countvector.Y);
				}
			}
			//save selencted projectionsids after mooving
			_oldselectedIds = new HashSet<int>();
			foreach (NewLampProjection item in _selectedCells) {
				_oldselectedIds.Add(item.LampId);
			}
			
			_selectedCells.Clear();
			foreach (LampProjection item in CurrentRaster.Projection) {
				for (int j = 0; j < item.Points.Count; j++) {
					int tempX = item.Points[j].X;
					int tempY = item.Points[j].Y;
					
					if (_minx != 0) {
						tempX -= _minx;
						
					}
					if (_miny != 0) {
						tempY -= _miny;
					}
					item.Points[j] = new IntPoint(tempX, tempY);
				}
			}
			
			_newrasterwidth = maxx - _minx + 1;

			_newrasterheight = maxy - _miny + 1;
		}

		private HashSet<int> _oldselectedIds;

		/// <summary>
		/// Reselects by lamp ID on the new cells, then empties the saved set.
		/// </summary>
		private void RestoreOldSelectedIDs() {
			SelectByCellID(_oldselectedIds);
			_oldselectedIds.Clear();
		}
		
		#endregion

		#region for fixing scroll after moving raster content
		
		/// <summary>
		/// Keeps the view on the same content after normalisation: when points were shifted by
		/// _minx cells, the offset moves by _minx × 15. Example: after a drag to X -2, the points
		/// move right by 2 and ContentOffsetX grows by 30.
		/// </summary>
		private void FixScrollOffsetAfterMoving() {
			IntPoint sizeselection = getSizeSelection(_selectedCells);
			// Adds one cell only for a clockwise rotation with an even selection height; size Y 4
			// gives 1 - 0 = 1. For an anticlockwise rotation, an even width adds a cell in Y
			// instead.
			int extraX = (1-sizeselection.Y%2) * (clockWise > 0? 1 : 0);

			int extraY = (1-sizeselection.X%2) * (clockWise < 0? 1:0);
			
			_zoomandpancontrol.ContentOffsetX -=  (_minx+extraX) * SquareSize ;
			_zoomandpancontrol.ContentOffsetY -=  (_miny+ extraY) * SquareSize ;
			clockWise = 0;
			_minx = 0;
			_miny = 0;
		}

		/// <summary>
		/// Width and height, in cells, of the bounds of every point in the given cells'
		/// projections, not only the cells themselves; (0,0) when there are none.
		/// </summary>
		IntPoint getSizeSelection(IEnumerable<NewLampProjection> projections) {
			// 3  Достаём все координаты, сравниваем минимальные и максимальные
			if (projections.Count() == 0) {
				return new IntPoint(0, 0);
			}
			
			IntPoint[] lp = (projections.SelectMany(nlp => nlp.Data.Points)).ToArray();

			IntPoint leftmost = new IntPoint(
				lp.Min(m => m.X),
				lp.Min(m => m.Y));

			IntPoint rightmost = new IntPoint(lp.Max(m => m.X),
				lp.Max(m => m.Y));

			return new IntPoint(rightmost.X - leftmost.X + 1,
				rightmost.Y - leftmost.Y + 1);
		}
		
		#endregion
		
		/// <summary>
		/// Zooms to the bounds of the selected cells' projection points, or of all cells when
		/// nothing is selected. Example: X 0..4 and Y 0..2 give a rectangle at (2250,2250) of 75 by
		/// 45 units.
		/// </summary>
		private void FitToRaster() {
			if (_allCells.Count == 0) {
				return;
			}
			Point p1 = new Point(2000, 2000);
			Point p2 = new Point(-2000, -2000);
			var p = _selectedCells.Count > 0? _selectedCells.SelectMany(nlp=>nlp.Data.Points).ToArray():_allCells.SelectMany(nlp=>nlp.Data.Points).ToArray();
			p1.X =  p.Min(m => m.X);
			p1.Y =  p.Min(m => m.Y);
			p2.X =  p.Max(m => m.X);
			p2.Y =  p.Max(m => m.Y);
			const int squaresize = 15;

			double width = (p2.X - p1.X + 1) * squaresize;
			double height = (p2.Y - p1.Y + 1) * squaresize;
			double top =  (p1.Y + _canvasDelta) * squaresize;
			double left = (p1.X + _canvasDelta) * squaresize;
			Rect rect = new Rect(left, top, width, height);
			_zoomandpancontrol.ZoomTo(rect);
		}
		

		#region Copy/paste

		public bool CanCopy(object obj) {
			return _selectedCells.Count > 0;
		}

		/// <summary>
		/// Collects the whole projections whose lamp ID is selected, cloned so that later edits to
		/// this raster do not change the clipboard.
		/// </summary>
		private void CopySelectedProjections() {
			_itemsToPaste.Clear();
			_itemsToPasteIds.Clear();
			for (int i = 0; i < _selectedCells.Count; i++) {
				var item = _selectedCells[i];
				_itemsToPasteIds.Add(item.LampId);
			}
			foreach (var item in CurrentRaster.Projection) {
				if (_itemsToPasteIds.Contains(item.LampId)) {
					_itemsToPaste.Add(item.Clone() as LampProjection);
				}
			}
		}

		public bool CanPaste(object obj) {
			return _itemsToPaste.Count > 0;
		}

		/// <summary>
		/// Pastes only when the raster has cells and none of its lamp IDs is in the clipboard;
		/// otherwise it shows a message. A second paste of the same items into one raster is
		/// therefore refused.
		/// </summary>
		private void PasteProjectionsFromAnotherRaster() {
			if (CheckPastingLampsInCurrentRaster()) {
				_draggingDimensionChanged = true;
				CurrentRaster.OldProjection = CurrentRaster.Projection.Clone();
				// Получаем координаты квадратов и вычисляем габариты
				List<Point> cellPositions = _allCells.Select(s=>s.CellPosition).ToList();

				// Bottom-right corner, from separate X and Y maxima. Example: maximum cell
				// (155,152) is raster (5,2), so a clipboard point (1,1) lands at (1+5+4, 1+2+4) =
				// (10,7).
				Point rightmost = new Point(cellPositions.Max(m => m.X), cellPositions.Max(m => m.Y));
				var newpoint = ConvertPointToSaveInRaster(rightmost);
				int offset = 4;
				foreach (LampProjection item in _itemsToPaste) {
					// Cloned again so the clipboard keeps its own coordinates for pasting into
					// other rasters.
					LampProjection tempprojectionforshifting =  item.Clone() as LampProjection;
					if (tempprojectionforshifting != null) {
						for (int i = 0; i < tempprojectionforshifting.Points.Count; i++) {
							IntPoint point = tempprojectionforshifting.Points[i];
							tempprojectionforshifting.Points[i] =
								new IntPoint(point.X + (int)newpoint.X + offset, point.Y + (int)newpoint.Y + offset);
						}
						CurrentRaster.Projection.Add(tempprojectionforshifting);
					}
				}
				
				IReadOnlyList<LampProjection> newProjection = CurrentRaster.Projection;
				// Redraw normalises the new points, so the pasted items keep their offset from the
				// existing content and the size sent to ChangeRaster includes them.
				Redraw(false);
				HistoryCommandBuilder.Current.ChangeRaster(CurrentRaster, _newrasterwidth, _newrasterheight, newProjection, false, RasterChanges.Paste);
				FitToRaster();
				SelectByCellID(_itemsToPasteIds);
				_draggingDimensionChanged = false;
			} else {
				InterServ.ShowInformationBox(AlbeDor.UI.Strings.Resources.DuplicatedLampsInRasterFound, AlbeDor.UI.Strings.Resources.ApplicationName);
			}
		}

		private bool CheckPastingLampsInCurrentRaster() {
			if (_allCells.Count == 0) {
				return false;
			}
			foreach (NewLampProjection item in _allCells) {
				if (_itemsToPasteIds.Contains(item.LampId)) {
					return false;
				}
			}
			return true;
		}
		
		#endregion

		/// <summary>
		/// After confirmation, drops every projection whose lamp ID has a selected cell, then
		/// redraws with scroll correction and records a Delete entry.
		/// </summary>
		private void DeleteSelectedProjections() {
			if (InterServ.ShowInformationBox(AlbeDor.UI.Strings.Resources.ConfirmDeleteRasterProjection, 
				    AlbeDor.UI.Strings.Resources.ApplicationName, 
				    MessageWindowButtons.OKCancel) == MessageWindowResult.OK) {
				_draggingDimensionChanged = true;
				CurrentRaster.OldProjection = CurrentRaster.Projection.Clone();
				_draggingDimensionChanged = true;
				var selectedProjections = _selectedCells.Select(s=>s.LampId).Distinct().ToList();
				CurrentRaster.Projection = CurrentRaster.Projection.Where(proj => !selectedProjections.Contains(proj.LampId)).ToList();
				IReadOnlyList<LampProjection> newProjection = CurrentRaster.Projection;
				Redraw(true);
				HistoryCommandBuilder.Current.ChangeRaster(CurrentRaster, _newrasterwidth, _newrasterheight, newProjection, false, RasterChanges.Delete);
				_draggingDimensionChanged = false;
			}
		}

		#region rectangle selection

		
		/// <summary>
		/// Starts a possible rectangle. Without Ctrl the selection is cleared at once, so a plain
		/// left press deselects everything. The mouse is captured so moves outside the canvas are
		/// still tracked.
		/// </summary>
		private void BeginSelectByRectangle(Point point) {
			if (_canvasMouseDownPoint == null) {
				_selectionRectanglewithshift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
				if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))) {
					UnselectAll();
				}

				_canvasMouseDownPoint = point;
				_canvasMap.CaptureMouse();
			}			
		}
		
		/// <summary>
		/// Turns two corners into left, top, width and height, so dragging in any direction gives a
		/// positive size.
		/// </summary>
		private void UpdateSelectionRect(Point pt1, Point pt2) {
			double x, y, width, height;
			if (pt2.X < pt1.X) {
				x = pt2.X;
				width = pt1.X - pt2.X;
			}
			else {
				x = pt1.X;
				width = pt2.X - pt1.X;
			}

			if (pt2.Y < pt1.Y) {
				y = pt2.Y;
				height = pt1.Y - pt2.Y;
			}
			else {
				y = pt1.Y;
				height = pt2.Y - pt1.Y;
			}
			System.Windows.Controls.Canvas.SetLeft(_selectionRectangle, x);
			System.Windows.Controls.Canvas.SetTop(_selectionRectangle, y);
			_selectionRectangle.Width = width;
			_selectionRectangle.Height = height;
		}
		
		/// <summary>
		/// Adds every cell inside the rectangle, or only the top-of-stack cells when shift was held
		/// at the press, then widens the result to all cells of those lamps. The existing selection
		/// stays, since the press cleared it unless Ctrl was held.
		/// </summary>
		private void SelectByRectangle() {
			double left = System.Windows.Controls.Canvas.GetLeft(_selectionRectangle);
			double top = System.Windows.Controls.Canvas.GetTop(_selectionRectangle);
			Rect createdRect = new Rect(left, top, _selectionRectangle.Width, _selectionRectangle.Height);
			HashSet<int> idsInRectangle = new HashSet<int>();
			foreach (NewLampProjection item in _allCells) {
				if (item.IsInRectangle(createdRect)) {
					if (!_selectionRectanglewithshift || item.TopInStack) {
						idsInRectangle.Add(item.LampId);
						item.State = NewLampProjection.States.Selected;
						item.Redraw();
					}
				}
			}
			SelectByCellID(idsInRectangle);
		}
		
		#endregion

		#region arrows

		/// <summary>
		/// Hosts a single Visual so a DrawingVisual can be added to a panel's Children;
		/// GetVisualChild returns it for any index.
		/// </summary>
		public class VisualHost : UIElement
		{
			public Visual Visual { get; set; }

			protected override int VisualChildrenCount => Visual != null ? 1 : 0;

			protected override Visual GetVisualChild(int index) => Visual;

			public VisualHost() : base() { }
		}

		/// <summary>
		/// Shared, frozen pens and brushes for the axis arrows.
		/// </summary>
		private static class Instruments {
			public static readonly Brush RulerLineBrush = new SolidColorBrush(System.Windows.Media.Colors.White);
			public static readonly Brush FillRectBrush = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
			public static readonly Brush XLineBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
			public static readonly Brush YLineBrush = new SolidColorBrush(System.Windows.Media.Colors.Blue);

			public static readonly Pen RulerPen = new Pen(RulerLineBrush, 1);

			public static readonly Pen
				RulerPenDashed = new Pen(new SolidColorBrush(System.Windows.Media.Colors.Gray), 1);

			public static readonly Pen FillRectPen = new Pen(FillRectBrush, 1);
			public static readonly Pen XLinePen = new Pen(XLineBrush, 1);
			public static readonly Pen YLinePen = new Pen(YLineBrush, 1);

			static Instruments() {
				RulerLineBrush.Freeze();
				RulerPen.Freeze();
				FillRectBrush.Freeze();
				FillRectPen.Freeze();
				XLineBrush.Freeze();
				XLinePen.Freeze();
				YLineBrush.Freeze();
				YLinePen.Freeze();
				RulerPenDashed.Freeze();
			}
		}

		/// <summary>
		/// Draws two 15-unit axis marks from the centre of the first cell (7.5, 7.5), each with a
		/// 5-unit arrowhead: a red one pointing right for X and a blue one pointing down for Y.
		/// Called from OnApplyTemplate.
		/// </summary>
		private void DrawArrows() {
			// основная группа
			DrawingVisual mainVisual = new DrawingVisual();
			using DrawingContext dc = mainVisual.RenderOpen();
			double arrowDivpos = 5;
			double arrowlen = 15;
			//X

			var m_xOrigin = new Point(
				_margin.Left + 7.5,
				_margin.Top + 7.5);

			// 1. X‐линия
			Point xEnd = m_xOrigin;
			xEnd.X = m_xOrigin.X + arrowlen;
			dc.DrawLine(Instruments.XLinePen, m_xOrigin, xEnd);

			// 2. X‐стрелка
			var xslope1 = new Point(
				xEnd.X - arrowDivpos,
				xEnd.Y - arrowDivpos);
			dc.DrawLine(Instruments.XLinePen, xslope1, xEnd);
			var xslope2 = new Point(
				xEnd.X - arrowDivpos,
				xEnd.Y + arrowDivpos);
			dc.DrawLine(Instruments.XLinePen, xslope2, xEnd);
			//Y

			// 3. Y‐линия
			Point yEnd = m_xOrigin;
			yEnd.Y = m_xOrigin.Y + arrowlen;
			dc.DrawLine(Instruments.YLinePen, m_xOrigin, yEnd);

			// 4. Y‐стрелка

					var yslope1 = new Point(
						yEnd.X - arrowDivpos,
						yEnd.Y - arrowDivpos);
					dc.DrawLine(Instruments.YLinePen, yslope1, yEnd);

					var yslope2 = new Point(
						yEnd.X + arrowDivpos,
						yEnd.Y - arrowDivpos);
					dc.DrawLine(Instruments.YLinePen, yslope2, yEnd);

			// Added to the separate arrow canvas, so ClearCells, which empties the map canvas,
			// leaves it in place.
			this._arrowcanvas.Children.Add(new VisualHost { Visual = mainVisual });
		}
		#endregion
		
		#region // private fields
		/// <summary>
		/// Offset of the arrow origin; the constructor sets it to zero.
		/// </summary>
		private Thickness _margin;
		#endregion
	}
}
