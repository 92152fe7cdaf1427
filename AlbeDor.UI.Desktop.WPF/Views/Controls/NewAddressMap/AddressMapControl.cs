/*
 * A templated WPF control that draws a RowsCount by ColumnsCount grid on three template canvases:
 * the map, the row numbers and the column numbers. It places AddressMapData items on the grid,
 * each covering CellsCount consecutive 0-based addresses from StartAddress, laid out row by row.
 * Cells are AddressMapCell objects keyed by a 1-based (column, row) Point. Redraw rebuilds grid
 * lines and labels when the dimensions change, then fills every cell with the items covering its
 * address and marks items that overlap others. Rectangle selection, cell clicks, cell drags and
 * external drops change SelectedAddressItems or item start addresses, and moves reach the cells
 * through MoveAddressData. Handlers on the AddressItems collection and on each item keep the cells
 * in step, and they are renewed on Loaded and whenever the control becomes visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.AddressMap;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.NewAddressMap
{
    using Control = System.Windows.Controls.Control;
    /// <summary>
    /// The template must supply all three named canvases. If any of them is missing or is not a
    /// Canvas, Redraw returns without drawing anything.
    /// </summary>
    [TemplatePart(Name = "PART_RowsNumbers", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_ColumnsNumbers", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_Map", Type = typeof(Canvas))]
    public class AddressMapControl : Control
    {
        /// <summary>
        /// Semi-transparent fill for the rubber-band rectangle shown while the pointer is dragged
        /// across the map.
        /// </summary>
        private static readonly Brush RectangleSelectionBrush = new SolidColorBrush(Color.FromArgb(100, 173, 214, 255));
        private static readonly Brush GridBrush = new SolidColorBrush(Color.FromRgb(51, 51, 51));

        /// <summary>
        /// Set in OnApplyTemplate and null until then. Canvas input handlers are attached only when
        /// _canvasMap is non-null.
        /// </summary>
        private Canvas? _canvasMap;
        private Canvas? _canvasRows;
        private Canvas? _canvasColumns;
        /// <summary>
        /// The row-number strip has a fixed width and the column-number strip a fixed height. Row
        /// and column counts only set the other dimension of each strip.
        /// </summary>
        private const int CanvasRowsWidth = 30;
        private const int CanvasColumnsHeight = 20;

        /// <summary>
        /// Holds every drawn cell, keyed by 1-based position with X as the column and Y as the row.
        /// FillCells adds cells and ClearCells empties the dictionary when the grid dimensions
        /// change.
        /// </summary>
        private readonly Dictionary<Point, AddressMapCell> _allCells;
        /// <summary>
        /// The cells currently in the Selected state. UpdateSelection rebuilds this set from
        /// SelectedAddressItems, and dragging moves exactly these cells.
        /// </summary>
        private readonly Dictionary<Point, AddressMapCell> _selectedCells;
        /// <summary>
        /// Records for each item whether it overlaps another item. FillCells,
        /// UpdateIntersectedCells and UpdateCellsByData index it directly and expect an entry for
        /// every current item, so CalculateDataIntersection runs before cells are refilled or
        /// moved.
        /// </summary>
        private readonly Dictionary<AddressMapData, bool> _addressMapItemIntersection;
        /// <summary>
        /// A single rectangle instance is reused for every rubber band. It is added to the map
        /// canvas once the drag distance is passed and removed on mouse up.
        /// </summary>
        private readonly Rectangle _selectionRectangle;
        /// <summary>
        /// Canvas point where a rubber-band selection began, or null when none is in progress.
        /// BeginSelectByRectangle starts only when this is null, so MouseEnter with the button held
        /// does not restart a running selection.
        /// </summary>
        private Point? _canvasMouseDownPoint;
        /// <summary>
        /// Becomes true once the pointer moves farther than the system drag distance from
        /// _canvasMouseDownPoint. Until then, a press followed by a release counts as a plain click
        /// that only clears the selection.
        /// </summary>
        private bool _isDrawingSelectionRect;
        /// <summary>
        /// Set while AddressMapItem_Drop moves the selected data. During that time
        /// AddressMapData_StartAddressChanged returns at once, because MoveAddressCells assigns
        /// StartAddress and moves the cells itself.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Dimensions of the grid last drawn. Redraw compares them with RowsCount and ColumnsCount
        /// to decide whether to rebuild lines, labels and cells or only refill the existing cells.
        /// </summary>
        private int _drawnRows;
        private int _drawnColumns;

        /// <summary>
        /// A change to any of the three size properties calls Redraw, which does nothing until the
        /// template canvases exist.
        /// </summary>
        public static readonly DependencyProperty RowsCountProperty =
            DependencyProperty.Register("RowsCount", typeof(int), typeof(AddressMapControl),
                new FrameworkPropertyMetadata(OnRowsCountChanged));
        public static readonly DependencyProperty ColumnsCountProperty =
            DependencyProperty.Register("ColumnsCount", typeof(int), typeof(AddressMapControl),
                new FrameworkPropertyMetadata(OnColumnsCountChanged));
        public static readonly DependencyProperty CellSizeProperty =
            DependencyProperty.Register("CellSize", typeof(int), typeof(AddressMapControl),
                new FrameworkPropertyMetadata(OnCellSizeChanged));
        /// <summary>
        /// When the collection is replaced, the callback moves the CollectionChanged and per-item
        /// subscriptions from the old collection to the new one and redraws.
        /// </summary>
        public static readonly DependencyProperty AddressItemsProperty =
            DependencyProperty.Register("AddressItems", typeof(ObservableCollection<AddressMapData>), typeof(AddressMapControl),
                new FrameworkPropertyMetadata(OnAddressItemsChanged));
        /// <summary>
        /// The change callback runs only when a different list instance is assigned. Code that
        /// edits the list in place therefore calls UpdateSelection itself.
        /// </summary>
        public static readonly DependencyProperty SelectedAddressItemsProperty =
           DependencyProperty.Register("SelectedAddressItems", typeof(List<AddressMapData>), typeof(AddressMapControl),
               new FrameworkPropertyMetadata(OnSelectedAddressItemsChanged));

        /// <summary>
        /// Raised after user actions that change the selection: canvas mouse up, rectangle
        /// selection, a cell click, dragging an unselected cell and selection from a cell menu.
        /// </summary>
        public event EventHandler SelectionChanged;

        static AddressMapControl()
        {
            // Makes the default style lookup use this type, so the control's template, and with it
            // the three canvases, comes from the theme style for AddressMapControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AddressMapControl), new FrameworkPropertyMetadata(typeof(AddressMapControl)));
        }

        public AddressMapControl()
        {
            Loaded += AddressMapControlLoaded;
            Unloaded += AddressMapControl_Unloaded;
            // Becoming visible again runs the same path as Loaded. That redraws changes to
            // AddressItems skipped while hidden and renews the subscriptions.
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible)
                {
                    AddressMapControlLoaded(s, new RoutedEventArgs());
                }
            };
            _allCells = new Dictionary<Point, AddressMapCell>();
            _selectedCells = new Dictionary<Point, AddressMapCell>();
            _addressMapItemIntersection = new Dictionary<AddressMapData, bool>();
            // Starting with an empty list lets later code call Remove, Contains and Where on the
            // selection without a null check.
            SelectedAddressItems = new List<AddressMapData>();
            _selectionRectangle = new Rectangle { Fill = RectangleSelectionBrush };
            // The default is a 32 by 32 grid with addresses 0 to 1023. At this point the canvases
            // are null, so the Redraw calls these setters trigger return at once.
            RowsCount = 32;
            ColumnsCount = 32;
        }

        public int RowsCount
        {
            get { return (int)GetValue(RowsCountProperty); }
            set { SetValue(RowsCountProperty, value); }
        }

        private static void OnRowsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AddressMapControl)d).Redraw();
        }

        public int ColumnsCount
        {
            get { return (int)GetValue(ColumnsCountProperty); }
            set { SetValue(ColumnsCountProperty, value); }
        }

        private static void OnColumnsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AddressMapControl)d).Redraw();
        }

        public int CellSize
        {
            get { return (int)GetValue(CellSizeProperty); }
            set { SetValue(CellSizeProperty, value); }
        }

        private static void OnCellSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AddressMapControl)d).Redraw();
        }

        public ObservableCollection<AddressMapData> AddressItems
        {
            get { return (ObservableCollection<AddressMapData>)GetValue(AddressItemsProperty); }
            set { SetValue(AddressItemsProperty, value); }
        }

        private void AddressItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no OldItems. Handlers are therefore removed from every item still
            // held by a cell and from every current item, then added back to the current items.
            // Removing first keeps any item from being subscribed twice. The selection is then
            // narrowed to items still in the collection.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                UnSubscribeAddressDataItemsEvents(_allCells.Values.SelectMany(x => x.Data).Distinct().ToArray());
                UnSubscribeAddressDataItemsEvents(AddressItems.ToArray());
                SubscribeAddressDataItemsEvents(AddressItems.ToArray());
                Redraw();
                SelectedAddressItems = SelectedAddressItems.Where(x => AddressItems.Contains(x)).ToList();
                return;
            }

            // Changes made while hidden are not applied cell by cell. Cells are refreshed by the
            // next Redraw, for example through a Loaded, the control being shown again or an
            // AddressItems change.
            if (!IsVisible)
            {
                // While hidden, removed items are still unsubscribed and dropped from the
                // selection. Added items are subscribed later, when Loaded or a visibility change
                // resubscribes the whole collection.
                if (e.OldItems != null)
                {
                    foreach (AddressMapData item in e.OldItems)
                    {
                        UnSubscribeAddressDataItemsEvents(item);
                        SelectedAddressItems.Remove(item);
                    }
                }
                return;
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Overlaps are recomputed before the new items are placed, so AddDataToCell draws
                // them with the correct overlap flag.
                CalculateDataIntersection();
                if (e.NewItems != null)
                {
                    foreach (AddressMapData item in e.NewItems)
                    {
                        // The last address (StartAddress + CellsCount - 1) must stay below
                        // RowsCount * ColumnsCount, since addresses are 0-based.
                        if (item.StartAddress + item.CellsCount - 1 >= RowsCount * ColumnsCount)
                        {
                            // On the default 32 by 32 grid, StartAddress 1020 with CellsCount 5
                            // ends at 1024 and throws, while CellsCount 4 ends at 1023 and is
                            // accepted. Items earlier in the same batch are already placed when a
                            // later one throws.
                            throw new InvalidDataException("The address is larger than AddressMap size");
                        }

                        SubscribeAddressDataItemsEvents(item);
                        AddDataToCell(item);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Each removed item's cells are cleared at its current StartAddress and set to
                // Normal. UpdateSelection afterwards gives Selected back to cells still covered by
                // a selected item.
                CalculateDataIntersection();
                var removedItems = new List<AddressMapData>();
                if (e.OldItems != null)
                {
                    foreach (AddressMapData item in e.OldItems)
                    {
                        UnSubscribeAddressDataItemsEvents(item);
                        RemoveDataFromCell(item, item.StartAddress);
                        removedItems.Add(item);
                    }
                }
                foreach (AddressMapData? item in removedItems)
                {
                    SelectedAddressItems.Remove(item);
                }

                UpdateSelection();
            }
        }

        private static void OnAddressItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            AddressMapControl? addressMapControl = (AddressMapControl)d;
            var addressItems = e.OldValue as ObservableCollection<AddressMapData>;
            if (addressItems != null)
            {
                // Detaching from the old collection stops its later changes from reaching this
                // control.
                addressItems.CollectionChanged -= addressMapControl.AddressItems_CollectionChanged;
                addressMapControl.UnSubscribeAddressDataItemsEvents(addressItems.ToArray());
            }
            var addressItems2 = e.NewValue as ObservableCollection<AddressMapData>;
            if (addressItems2 != null)
            {
                addressItems2.CollectionChanged += addressMapControl.AddressItems_CollectionChanged;
                addressMapControl.SubscribeAddressDataItemsEvents(addressItems2.ToArray());
            }
            ((AddressMapControl)d).Redraw();
        }

        public List<AddressMapData> SelectedAddressItems
        {
            get { return (List<AddressMapData>)GetValue(SelectedAddressItemsProperty); }
            set { SetValue(SelectedAddressItemsProperty, value); }
        }

        private static void OnSelectedAddressItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AddressMapControl)d).UpdateSelection();
        }

        public override void OnApplyTemplate()
        {
            // The parts are fetched with as, so a missing part leaves its field null. No drawing
            // happens here; the first Redraw comes from Loaded or from a later property change.
            base.OnApplyTemplate();
            _canvasMap = GetTemplateChild("PART_Map") as Canvas;
            _canvasRows = GetTemplateChild("PART_RowsNumbers") as Canvas;
            _canvasColumns = GetTemplateChild("PART_ColumnsNumbers") as Canvas;
        }

        private void AddressMapControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The AddressItems CollectionChanged handler stays attached. While the control is not
            // visible, that handler only unsubscribes removed items and prunes the selection.
            UnSubscribeCanvasEvents();
            if (AddressItems != null)
            {
                UnSubscribeAddressDataItemsEvents(AddressItems.ToArray());
            }
        }

        private void AddressMapControlLoaded(object sender, RoutedEventArgs e)
        {
            // Redraw runs first so that the cells exist before UpdateSelection sets their states.
            // This method also runs on every change to visible, and both subscription steps remove
            // handlers before adding them, so repeated calls do not stack handlers.
            Redraw();
            SubscribeCanvasEvents();
            if (AddressItems != null)
            {
                UnSubscribeAddressDataItemsEvents(AddressItems.ToArray());
                SubscribeAddressDataItemsEvents(AddressItems.ToArray());
            }
            UpdateSelection();
        }

        private void CanvasMap_DragEnter(object sender, DragEventArgs e)
        {
            // Only drag data in the "AddressMapItems" format is accepted, and it is shown with the
            // Move effect.
            if (e.Data.GetDataPresent("AddressMapItems"))
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void CanvasMap_Drop(object sender, DragEventArgs e)
        {
            // The data is enumerated dynamically, and each element is cast to AddressMapData.
            // Every element gets the same target address: the cell under the drop point.
            dynamic data = e.Data.GetData("AddressMapItems");
            if (data != null)
            {
                // Clears any rubber-band start point and releases the map's mouse capture before
                // the items are moved.
                _canvasMouseDownPoint = null;
                _canvasMap.ReleaseMouseCapture();

                var itemsToChange = new Dictionary<AddressMapData, int>();
                foreach (var item in data)
                {
                    var dataItem = (AddressMapData)item;

                    var pointOnCanvas = e.GetPosition(_canvasMap);
                    var cellPosition = GetCellPositionByPointOnCanvas(pointOnCanvas);
                    var position = GetAddressByCellPosition(cellPosition);
                    var oldAddress = dataItem.StartAddress;
                    if (position + dataItem.CellsCount - 1 >= RowsCount * ColumnsCount)
                    {
                        // An item whose last address would pass the end of the grid ends the drop
                        // at that point.
                        return;
                    }
                    dataItem.StartAddress = position;
                    if (DataContext != null)
                    { 
                        // When DataContext is an AddressMapViewModel, its
                        // ChangeStartAddressCommand receives each item after its new start address
                        // is set.
                        var vm = DataContext as AddressMapViewModel;
                        if (vm != null)
                        {
                            vm.ChangeStartAddressCommand.Execute(dataItem);
                        }
                    }

                    itemsToChange.Add(dataItem, oldAddress);
                }

                // Overlaps are recomputed once after all start addresses change. Each item's cells
                // are then moved from its old address to its new one.
                CalculateDataIntersection();
                foreach (var item in itemsToChange)
                {
                    MoveAddressData(item.Key, item.Value);
                }
            }
        }

        private void CanvasMap_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every left press on the map clears the selection and records the point as a possible
            // rubber-band start.
            BeginSelectByRectangle(e.GetPosition(_canvasMap));
        }

        private void CanvasMap_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Entering the map with the left button held starts a rubber band from the entry
                // point, unless one is already running.
                BeginSelectByRectangle(e.GetPosition(_canvasMap));
            }
        }

        private void CanvasMap_MouseMove(object sender, MouseEventArgs e)
        {
            if (_canvasMouseDownPoint.HasValue)
            {
                var point = e.GetPosition(_canvasMap);
                if (_isDrawingSelectionRect)
                {
                    UpdateSelectionRect(_canvasMouseDownPoint.Value, point);
                }
                else
                {
                    // Uses the straight-line distance from the press point. If the minimum were 4,
                    // moving 3 right and 3 down gives about 4.24 and starts the rectangle.
                    if (Math.Abs((point - _canvasMouseDownPoint.Value).Length) > SystemParameters.MinimumHorizontalDragDistance)
                    {
                        _isDrawingSelectionRect = true;
                        _canvasMap.Children.Add(_selectionRectangle);
                        UpdateSelectionRect(_canvasMouseDownPoint.Value, point);
                    }
                }
            }
        }

        private void CanvasMap_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Because the selection is cleared first, the rectangle's result replaces the
            // selection rather than adding to it, and a plain click on the map leaves nothing
            // selected. For a rectangle, SelectByRectangle also raises SelectionChanged, so
            // listeners see it twice.
            UnselectAll();
            if (_isDrawingSelectionRect)
            {
                _isDrawingSelectionRect = false;
                SelectByRectangle();
            }

            if (_canvasMouseDownPoint != null)
            {
                _canvasMouseDownPoint = null;
                _canvasMap.ReleaseMouseCapture();
            }

            _canvasMap.Children.Remove(_selectionRectangle);
            ReleaseMouseCapture();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        // ReSharper disable once IdentifierTypo
        private void AddressMapItem_Drag(AddressMapCell addressMapItem, Point mousePosition, Vector dragDelta)
        {
            // Dragging a cell outside the selection first makes that cell's items, and every cell
            // they cover, the only selection. Every selected cell then gets a temporary target
            // offset by dragDelta, and the cursor becomes No when any target is refused.
            if (!_selectedCells.ContainsKey(addressMapItem.CellPosition))
            {
                SelectByCellPosition(addressMapItem.CellPosition, true);
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }

            var ok = MoveMultipleItems(dragDelta);
            Cursor = ok ? Cursors.Arrow : Cursors.No;
        }

        /// <summary>
        /// Moves each selected item to the TempMovedCellAddress of its start cell. UpdateSelection
        /// then puts back the Selected state, which RemoveDataFromCell had reset to Normal on every
        /// moved cell.
        /// </summary>
        private void AddressMapItem_Drop(AddressMapCell cellItem, Point arg2)
        {
            _isUpdating = true;
            MoveAddressCells(_selectedCells.Values.ToArray(), true);
            UpdateSelection();
            _isUpdating = false;
            Cursor = Cursors.Arrow;
        }

        private void AddressMapItem_Clicked(AddressMapCell addressMapItem)
        {
            // Without Ctrl, UnselectAll sets the clicked cell to Normal first, so the click
            // selects that cell's items alone. With Ctrl held, clicking a selected cell removes
            // its items from the selection, and clicking any other cell adds them.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                UnselectAll();
            }

            if (addressMapItem.State == AddressMapCell.States.Selected)
            {
                UnSelectByCellPosition(addressMapItem.CellPosition);
            }
            else
            {
                SelectByCellPosition(addressMapItem.CellPosition, false);
            }

            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles start address changes made outside the control's own drag code, such as changes
        /// from the view model. An address past the end of the grid throws to whoever raised the
        /// event.
        /// </summary>
        private void AddressMapData_StartAddressChanged(int oldAddress, AddressMapData addressMapData)
        {
            if (_isUpdating)
            {
                return;
            }

            if (addressMapData.StartAddress + addressMapData.CellsCount - 1 >= RowsCount * ColumnsCount)
            {
                throw new InvalidDataException("The address is larger than AddressMap size");
            }

            CalculateDataIntersection();
            MoveAddressData(addressMapData, oldAddress);
        }

        /// <summary>
        /// For example, changing RowsCount from 32 to 16 rebuilds everything. ClearCells empties
        /// the map canvas, grid lines included, DrawRows and DrawColumns add fresh lines and
        /// labels, and FillCells creates new cells. When the dimensions are unchanged, the existing
        /// cells only get their data refreshed.
        /// </summary>
        private void Redraw()
        {
            if (_canvasMap == null || _canvasRows == null || _canvasColumns == null)
            {
                return;
            }

            if (_drawnRows != RowsCount || _drawnColumns != ColumnsCount)
            {
                ClearCells();
                DrawRows();
                DrawColumns();
            }

            CalculateDataIntersection();
            FillCells();
            // The drawn dimensions are recorded last, so an early return above leaves them at 0
            // and forces a full rebuild on the first real draw.
            _drawnRows = RowsCount;
            _drawnColumns = ColumnsCount;
        }
        /// <summary>
        /// Draws ColumnsCount + 1 vertical lines, counting both outer edges, onto the map canvas
        /// and labels 1 to ColumnsCount onto the column strip. Label i sits at (i - 1) * CellSize,
        /// so with CellSize 20 label 3 starts at x = 40. Lines are added without removing old ones,
        /// so this runs only after ClearCells.
        /// </summary>
        private void DrawColumns()
        {
            _canvasColumns.BeginInit();
            _canvasColumns.Children.Clear();

            _canvasColumns.Width = ColumnsCount * CellSize;
            _canvasColumns.Height = CanvasColumnsHeight;

            for (var i = 0; i <= ColumnsCount; i++)
            {
                var gridLine = new Line
                {
                    X1 = i * CellSize,
                    Y1 = 0,
                    X2 = CellSize * i,
                    Y2 = CellSize * RowsCount,
                    Stroke = GridBrush
                };
                _canvasMap.Children.Add(gridLine);

                if (i != 0)
                {
                    var text = new TextBlock
                    {
                        Text = i.ToString(),
                        FontSize = 11,
                        Height = CanvasColumnsHeight,
                        Width = CellSize,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        TextAlignment = TextAlignment.Center,
                        FontWeight = FontWeights.Light,
                        Foreground = Brushes.White
                    };
                    _canvasColumns.Children.Add(text);
                    Canvas.SetLeft(text, (i - 1) * CellSize);
                    Canvas.SetTop(text, 0);
                }
            }
            _canvasColumns.EndInit();
        }
        /// <summary>
        /// Works like DrawColumns but for horizontal lines. Each row label is a right-aligned
        /// TextBlock inside a CellSize-high Border, which centres it vertically within its row.
        /// </summary>
        private void DrawRows()
        {
            _canvasRows.BeginInit();
            _canvasRows.Children.Clear();

            _canvasRows.Width = CanvasRowsWidth;
            _canvasRows.Height = RowsCount * CellSize;

            for (var i = 0; i <= RowsCount; i++)
            {
                var gridLine = new Line
                {
                    X1 = 0,
                    Y1 = i * CellSize,
                    X2 = CellSize * ColumnsCount,
                    Y2 = i * CellSize,
                    Stroke = GridBrush
                };
                _canvasMap.Children.Add(gridLine);

                if (i != 0)
                {
                    var border = new Border { Height = CellSize, Width = CanvasRowsWidth };
                    var text = new TextBlock
                    {
                        Text = i.ToString(),
                        FontSize = 11,
                        Width = CanvasRowsWidth,
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        TextAlignment = TextAlignment.Right,
                        FontWeight = FontWeights.Light,
                        Foreground = Brushes.White
                    };
                    border.Child = text;
                    _canvasRows.Children.Add(border);
                    Canvas.SetLeft(border, 0);
                    Canvas.SetTop(border, (i - 1) * CellSize);
                }
            }
            _canvasRows.EndInit();
        }
        /// <summary>
        /// Each cell is cleared and its handlers removed before the dictionary forgets it. Clearing
        /// the map canvas also removes the grid lines, which Redraw draws again next.
        /// </summary>
        private void ClearCells()
        {
            foreach (var item in _allCells)
            {
                item.Value.Clear();
                UnsubscribeFromAddressMapItemEvents(item.Value);
            }
            _allCells.Clear();
            _canvasMap.Children.Clear();
        }
        
        /// <summary>
        /// Compares every item with every other item and marks both sides of a pair when
        /// addressMapData.Contains reports the other's range. For example, if A covers 0 to 3 and
        /// A.Contains(2, 4) holds for B, both A and B are marked true, and B is skipped when the
        /// loop reaches it. The Equals check keeps an item from matching itself.
        /// </summary>
        private void CalculateDataIntersection()
        {
            _addressMapItemIntersection.Clear();

            if (AddressItems == null)
            {
                return;
            }

            foreach (var addressMapData in AddressItems)
            {
                if (_addressMapItemIntersection.ContainsKey(addressMapData))
                {
                    continue;
                }

                var intersections = AddressItems
                    .Where(x => !x.Equals(addressMapData) && addressMapData.Contains(x.StartAddress, x.CellsCount)).ToList();
                if (intersections.Count == 0)
                {
                    _addressMapItemIntersection.Add(addressMapData, false);
                    continue;
                }

                _addressMapItemIntersection.Add(addressMapData, true);
                foreach (var addressMapData1 in intersections)
                {
                    _addressMapItemIntersection[addressMapData1] = true;
                }
            }
        }

        /// <summary>
        /// For every cell, finds the items whose Contains accepts the cell's address. With 32
        /// columns, cell (3, 2) is address 34. An existing cell gets the new list; otherwise a cell
        /// is created and subscribed. A cell is drawn as overlapping when the first item covering
        /// it is marked. Everything sits inside BeginInit/EndInit on the map canvas.
        /// </summary>
        private void FillCells()
        {
            _canvasMap.BeginInit();

            _canvasMap.Width = CellSize * ColumnsCount;
            _canvasMap.Height = CellSize * RowsCount;

            if (AddressItems != null)
            {
                for (var row = 1; row <= RowsCount; row++)
                {
                    for (var column = 1; column <= ColumnsCount; column++)
                    {
                        var cellPosition = new Point(column, row);
                        var address = GetAddressByCellPosition(cellPosition);
                        var items = AddressItems.Where(x => x.Contains(address)).ToList();

                        if (_allCells.TryGetValue(cellPosition, out var addressMapItem))
                        {
                            addressMapItem.SetDataToCell(items);
                        }
                        else
                        {
                            addressMapItem = new AddressMapCell(_canvasMap, items, cellPosition, RowsCount, ColumnsCount, CellSize);
                            _allCells.Add(cellPosition, addressMapItem);
                            SubscribeOnAddressMapItemEvents(addressMapItem);
                        }
                        var hasIntersection = items.Count > 0 && _addressMapItemIntersection[items.First()];
                        addressMapItem.Redraw(hasIntersection);
                    }
                }
            }
            _canvasMap.EndInit();
        }

        /// <summary>
        /// Only items that start in one of the given cells and are in SelectedAddressItems move.
        /// Each moves to that cell's TempMovedCellAddress, set earlier by MoveMultipleItems. The
        /// old addresses are kept so the cells can be moved after all new addresses are assigned
        /// and overlaps recomputed.
        /// </summary>
        private void MoveAddressCells(AddressMapCell[] cellItems, bool moveOnlySelected)
        {
            var itemsToChange = new Dictionary<AddressMapData, int>();
            foreach (var item in cellItems)
            {
                foreach (var data in item.StartAddressData)
                {
                    if (!moveOnlySelected || !SelectedAddressItems.Contains(data))
                    {
                        continue;
                    }

                    var oldAddress = data.StartAddress;
                    var newAddress = item.TempMovedCellAddress;
                    data.StartAddress = newAddress;
                    itemsToChange[data] = oldAddress;
                    if (DataContext != null)
                    {
                        var vm = DataContext as AddressMapViewModel;
                        if (vm != null)
                        {
                            vm.ChangeStartAddressCommand.Execute(data);
                        }
                    }
                }
            }
            CalculateDataIntersection();
            foreach (var item in itemsToChange)
            {
                MoveAddressData(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Removal comes before addition so that cells in both the old and the new range end up
        /// holding the item. For example, a 3-cell item moved from 10 to 11 first leaves cells 10
        /// to 12, then enters cells 11 to 13.
        /// </summary>
        private void MoveAddressData(AddressMapData data, int oldAddress)
        {
            RemoveDataFromCell(data, oldAddress);
            AddDataToCell(data);
        }

        /// <summary>
        /// Every cell in the old range also loses its temporary move marks and returns to Normal.
        /// Items still overlapping the old range are then redrawn with their own flags, which
        /// restores overlap colouring on the cells they keep.
        /// </summary>
        private void RemoveDataFromCell(AddressMapData data, int address)
        {
            for (var i = address; i < address + data.CellsCount; i++)
            {
                var position = GetCellPositionByAddress(i);
                var item = _allCells[position];
                item.RemoveDataFromCell(data);

                // we dont know if state is changed from somewhere else then call Redraw(false) last!
                item.ClearTempMoveCellsAndLabel();
                item.State = AddressMapCell.States.Normal;
               
                item.Redraw(false);

            }
            UpdateIntersectedCells(address, data.CellsCount, data);
        }

        /// <summary>
        /// TryGetValue yields false for an item with no entry, so that item is drawn as
        /// non-overlapping. Neighbouring items are redrawn only when this item overlaps something.
        /// </summary>
        private void AddDataToCell(AddressMapData data)
        {
            _addressMapItemIntersection.TryGetValue(data, out var hasIntersection);
            for (var i = data.StartAddress; i < data.StartAddress + data.CellsCount; i++)
            {
                var position = GetCellPositionByAddress(i);
                var item = _allCells[position];
                item.AddDataToCell(data);
                item.Redraw(hasIntersection);
            }

            if (hasIntersection)
            {
                UpdateIntersectedCells(data.StartAddress, data.CellsCount, data);
            }
        }

        private void UpdateIntersectedCells(int startCellAddress, int cellsCount, AddressMapData ignoreData)
        {
            // Finds items other than ignoreData whose Contains accepts the range and redraws each
            // one's whole extent using that item's own overlap flag.
            var dataIntersectedWith = AddressItems.Where(x => !x.Equals(ignoreData) && x.Contains(startCellAddress, cellsCount)).ToList();
            foreach (var item in dataIntersectedWith)
            {
                for (var i = item.StartAddress; i < item.StartAddress + item.CellsCount; i++)
                {
                    var position = GetCellPositionByAddress(i);
                    _allCells[position].Redraw(_addressMapItemIntersection[item]);
                }
            }
        }

        /// <summary>
        /// The first selected cell in enumeration order sets a common offset: the address under its
        /// moved canvas point minus its current address. Every other cell shifts by the same
        /// offset, which keeps the selection's shape. For example, if the first cell is at 5 and
        /// lands on 9, the offset is 4 and a cell at 6 targets 10. The first refused target returns
        /// false before any MoveTempCell runs.
        /// </summary>
        private bool MoveMultipleItems(Vector dragDelta)
        {
            var cellSet = new Dictionary<int, AddressMapCell>();
            var sourceMovedCellAddress = 0;
            var assignedMovedCellAddress = false;

            foreach (var item in _selectedCells)
            {
                var addressMapCell = item.Value;
                addressMapCell.State = AddressMapCell.States.DragAndDrop;
                var currentPointOnCanvas = addressMapCell.GetCellPositionOnCanvas();
                currentPointOnCanvas.X += dragDelta.X;
                currentPointOnCanvas.Y += dragDelta.Y;
                int newIndex;

                if (!assignedMovedCellAddress)
                {
                    var newPosition = GetCellPositionByPointOnCanvas(currentPointOnCanvas);
                    newIndex = GetAddressByCellPosition(newPosition);
                    sourceMovedCellAddress = newIndex - addressMapCell.CellAddress;
                    assignedMovedCellAddress = true;
                }
                else
                {
                    newIndex = addressMapCell.CellAddress + sourceMovedCellAddress;
                }

                if (!addressMapCell.CanMoveCell(newIndex))
                {
                    return false;
                }

                cellSet.Add(newIndex, addressMapCell);
            }

            foreach (var addressMapItem in cellSet)
            {
                // move only selected
                addressMapItem.Value.MoveTempCell(addressMapItem.Key,
                    SelectedAddressItems.Any(x => addressMapItem.Value.StartAddressData.Contains(x)));
            }

            return true;
        }

        /// <summary>
        /// Rebuilds _selectedCells from scratch: a cell is Selected if any selected item contains
        /// its address, and Normal otherwise. This brings cell states back in line after removals,
        /// moves and list replacements.
        /// </summary>
        private void UpdateSelection()
        {
            _selectedCells.Clear();
            foreach (var cell in _allCells)
            {
                var containsAddress = false;
                foreach (var data in SelectedAddressItems)
                {
                    if (data.Contains(cell.Value.CellAddress))
                    {
                        cell.Value.State = AddressMapCell.States.Selected;
                        containsAddress = true;
                        _selectedCells.Add(cell.Key, cell.Value);
                        break;
                    }
                }

                if (!containsAddress)
                {
                    cell.Value.State = AddressMapCell.States.Normal;
                }
            }
        }

        private void SelectByRectangle()
        {
            // The rectangle's position and size come from the values UpdateSelectionRect last set,
            // and every cell whose IsInRectangle holds for that area is collected.
            var left = Canvas.GetLeft(_selectionRectangle);
            var top = Canvas.GetTop(_selectionRectangle);
            var rect = new Rect(left, top, _selectionRectangle.Width, _selectionRectangle.Height);
            var selectedCells = _allCells.Select(x => x.Value).Where(y => y.IsInRectangle(rect)).ToList();

            SelectCellsAndTheirIntersectedCells(selectedCells);
            UpdateSelection();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SelectByCellPosition(Point cellPosition, bool clearSelection)
        {
            if (clearSelection)
            {
                UnselectAll();
            }
            // Starts the same expansion from a single cell, so dragging an unselected cell selects
            // all cells of its items.
            var selectedCells = new List<AddressMapCell> { _allCells[cellPosition] };

            SelectCellsAndTheirIntersectedCells(selectedCells);
        }

        private void SelectCellsAndTheirIntersectedCells(List<AddressMapCell> selectedCells)
        {
            // Works through a list of cells. Each processed cell adds its items to the selection
            // and queues every cell of those items whose address is not yet checked. Overlapping
            // items reached through shared cells are pulled in too. For example, if A covers 0 to
            // 3 and B covers 3 to 6, starting at 0 selects both. Copying the list makes the final
            // assignment a new instance, so the property callback runs UpdateSelection.
            var selectedItems = SelectedAddressItems.ToList();
            var checkedAddresses = new List<int>();
            while (selectedCells.Count > 0)
            {
                var addressMapCell = selectedCells[0];
                addressMapCell.State = AddressMapCell.States.Selected;
                if (_selectedCells.TryAdd(addressMapCell.CellPosition, addressMapCell))
                {
                    addressMapCell.State = AddressMapCell.States.Selected;
                }

                if (!checkedAddresses.Contains(addressMapCell.CellAddress))
                {
                    checkedAddresses.Add(addressMapCell.CellAddress);
                }

                selectedCells.Remove(addressMapCell);

                foreach (var data in addressMapCell.Data)
                {
                    if (!selectedItems.Contains(data))
                    {
                        selectedItems.Add(data);
                    }

                    var maxAddress = data.StartAddress + data.CellsCount - 1;
                    for (var address = data.StartAddress; address <= maxAddress; address++)
                    {
                        if (!checkedAddresses.Contains(address))
                        {
                            var position = GetCellPositionByAddress(address);
                            var cell = _allCells[position];
                            if (!selectedCells.Contains(cell))
                            {
                                selectedCells.Add(cell);
                            }
                        }
                    }
                }
            }
            SelectedAddressItems = selectedItems;
        }

        private void UnSelectByCellPosition(Point cellPosition)
        {
            // The list is edited in place and the same instance is assigned back, which does not
            // fire the change callback. UpdateSelection is therefore called directly. Only the
            // clicked cell's items are removed from the selection.
            var addressMapItems = SelectedAddressItems;
            var cellsToClear = _selectedCells.Where(x => x.Key == cellPosition);
            foreach (var item in cellsToClear)
            {
                foreach (var data in item.Value.Data)
                {
                    addressMapItems.Remove(data);
                }
            }

            SelectedAddressItems = addressMapItems;
            UpdateSelection();
        }

        private void UnselectAll()
        {
            foreach (var item in _selectedCells)
            {
                item.Value.State = AddressMapCell.States.Normal;
            }
            _selectedCells.Clear();
            // Assigning a new empty list fires the callback, so UpdateSelection sets every cell
            // back to Normal.
            SelectedAddressItems = new List<AddressMapData>();
        }

        private void UpdateSelectionRect(Point pt1, Point pt2)
        {
            // Normalises the two corners so width and height are never negative. For example, a
            // press at (50, 40) and pointer at (20, 60) give x 20, width 30, y 40 and height 20.
            double x, y, width, height;
            if (pt2.X < pt1.X)
            {
                x = pt2.X;
                width = pt1.X - pt2.X;
            }
            else
            {
                x = pt1.X;
                width = pt2.X - pt1.X;
            }

            if (pt2.Y < pt1.Y)
            {
                y = pt2.Y;
                height = pt1.Y - pt2.Y;
            }
            else
            {
                y = pt1.Y;
                height = pt2.Y - pt1.Y;
            }

            Canvas.SetLeft(_selectionRectangle, x);
            Canvas.SetTop(_selectionRectangle, y);
            _selectionRectangle.Width = width;
            _selectionRectangle.Height = height;
        }

        private int GetAddressByCellPosition(Point cellPoint)
        {
            // Converts a 1-based (column, row) to a 0-based address, row by row. With 32 columns,
            // (1, 1) gives 0, (32, 1) gives 31, (1, 2) gives 32 and (3, 2) gives 34.
            return (int)((cellPoint.Y - 1) * ColumnsCount + cellPoint.X) - 1;
        }

        private Point GetCellPositionByPointOnCanvas(Point pointOnCanvas)
        {
            // Maps a canvas point to a 1-based cell, and a coordinate exactly on a boundary
            // belongs to the cell ending there. With CellSize 20, x = 45 gives 2.25 and column 3,
            // while x = 40 gives column 2.
            var x = pointOnCanvas.X / CellSize;
            var column = pointOnCanvas.X % CellSize == 0 ? (int)x : (int)x + 1;
            var y = pointOnCanvas.Y / CellSize;
            var row = pointOnCanvas.Y % CellSize == 0 ? (int)y : (int)y + 1;
            return new Point(column, row);
        }

        /// <summary>
        /// This is the inverse of GetAddressByCellPosition. With 32 columns, address 31 gives oneBasedAddress
        /// 32, which divides evenly, so row stays 1 and column is 32. Address 32 gives oneBasedAddress 33, so
        /// row becomes 2 and column is 1.
        /// </summary>
        private Point GetCellPositionByAddress(int address)
        {
            var oneBasedAddress = address + 1;
            var row = oneBasedAddress / ColumnsCount;
            if (oneBasedAddress % ColumnsCount != 0)
            {
                row++;
            }
            return new Point(oneBasedAddress - (row - 1) * ColumnsCount, row);
        }

        private void BeginSelectByRectangle(Point point)
        {
            // Capturing the mouse keeps MouseMove and MouseUp arriving at the map while the
            // pointer is outside it.
            if (_canvasMouseDownPoint == null)
            {
                UnselectAll();
                _canvasMouseDownPoint = point;
                _canvasMap.CaptureMouse();
            }
        }

        private void AddressMapCell_SelectedFromMenuItems(List<AddressMapData> selectedItems)
        {
            // Replacing the list fires the property callback, which rebuilds _selectedCells and
            // the cell states.
            SelectedAddressItems = selectedItems;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SubscribeOnAddressMapItemEvents(AddressMapCell addressMapCell)
        {
            addressMapCell.Clicked += AddressMapItem_Clicked;
            addressMapCell.Drag += AddressMapItem_Drag;
            addressMapCell.Drop += AddressMapItem_Drop;
            addressMapCell.SelectedFromMenuItems += AddressMapCell_SelectedFromMenuItems;
        }

        private void UnsubscribeFromAddressMapItemEvents(AddressMapCell addressMapItem)
        {
            addressMapItem.Clicked -= AddressMapItem_Clicked;
            addressMapItem.Drag -= AddressMapItem_Drag;
            addressMapItem.Drop -= AddressMapItem_Drop;
            addressMapItem.SelectedFromMenuItems -= AddressMapCell_SelectedFromMenuItems;
        }

        private void SubscribeCanvasEvents()
        {
            // Removing the handlers first keeps repeated Loaded and visibility calls from
            // attaching them twice.
            UnSubscribeCanvasEvents();

            if (_canvasMap == null)
            {
                return;
            }
            _canvasMap.MouseLeftButtonDown += CanvasMap_MouseDown;
            _canvasMap.MouseMove += CanvasMap_MouseMove;
            _canvasMap.MouseLeftButtonUp += CanvasMap_MouseUp;
            _canvasMap.MouseEnter += CanvasMap_MouseEnter;
            _canvasMap.Drop += CanvasMap_Drop;
            _canvasMap.DragEnter += CanvasMap_DragEnter;
        }
        private void UnSubscribeCanvasEvents()
        {
            if (_canvasMap == null)
            {
                return;
            }
            _canvasMap.MouseLeftButtonDown -= CanvasMap_MouseDown;
            _canvasMap.MouseMove -= CanvasMap_MouseMove;
            _canvasMap.MouseLeftButtonUp -= CanvasMap_MouseUp;
            _canvasMap.MouseEnter -= CanvasMap_MouseEnter;
            _canvasMap.Drop -= CanvasMap_Drop;
            _canvasMap.DragEnter -= CanvasMap_DragEnter;
        }

        private void SubscribeAddressDataItemsEvents(IEnumerable<AddressMapData> addressMapItems)
        {
            foreach (var item in addressMapItems)
            {
                SubscribeAddressDataItemsEvents(item);
            }
        }

        private void SubscribeAddressDataItemsEvents(AddressMapData addressMapItem)
        {
            addressMapItem.StartAddressChanged += AddressMapData_StartAddressChanged;
            addressMapItem.IsReverseChanged += UpdateCellsByData;
        }

        /// <summary>
        /// Runs when an item's IsReverseChanged fires and redraws that item's cells with its
        /// overlap flag, so the change appears on the map.
        /// </summary>
        private void UpdateCellsByData(AddressMapData addressMapItem)
        {
            var hasIntersection = _addressMapItemIntersection[addressMapItem];
            for (var i = addressMapItem.StartAddress; i < addressMapItem.StartAddress + addressMapItem.CellsCount; i++)
            {
                var position = GetCellPositionByAddress(i);
                _allCells[position].Redraw(hasIntersection);
            }
        }

        /// <summary>
        /// The params array accepts single items as well as arrays. Removing a handler that is not
        /// attached has no effect, which the Reset and Loaded paths rely on when they unsubscribe
        /// before subscribing.
        /// </summary>
        private void UnSubscribeAddressDataItemsEvents(params AddressMapData[] addressMapItems)
        {
            foreach (var item in addressMapItems)
            {
                item.StartAddressChanged -= AddressMapData_StartAddressChanged;
                item.IsReverseChanged -= UpdateCellsByData;
            }
        }
    }
}
