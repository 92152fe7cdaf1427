/*
 * Draws and drives one cell of a grid-shaped address map on a WPF Canvas, where each cell stands
 * for one zero-based address and holds the data ranges that cover it. The owner builds the cell
 * with its 1-based grid position, gives it data through the add, set and remove methods, then
 * calls Redraw, which recomputes the start/end flags and lazily creates or updates the border,
 * address label and tooltip. Mouse handlers on the border and label turn presses into Clicked,
 * Drag and Drop events, and during a drag the owner shows a temporary rectangle and label with
 * MoveTempCell and removes them with ClearTempMoveCellsAndLabel. A double-click on a cell where a
 * range starts opens an inline TextBox, and the typed 1-based address becomes TempMovedCellAddress
 * before Drop fires. When several items are held and at least one starts here, a small hover menu
 * reports picked items through SelectedFromMenuItems.
 */
using AlbeDor.ViewModel.Controls.AddressMap;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.NewAddressMap
{
    public class AddressMapCell
    {
        #region Cell UI properties

        private const int BorderWidth = 2;
        private const int ReverseDataBorderWidth = 3;
        private const int TopLabelMargin = 5;
        private const int LabelTextSize = 11;
        private static readonly Brush StrokeCellBrush = new SolidColorBrush(Color.FromRgb(125, 125, 125));
        private static readonly Brush StrokeReverseCellBrush = new SolidColorBrush(Color.FromRgb(171, 118, 177));
        private static readonly Brush NormalCellBrush = new SolidColorBrush(Color.FromArgb(204, 191, 191, 191));
        private static readonly Brush MultipleCellBrush = new SolidColorBrush(Color.FromArgb(204, 205, 157, 72));
        private static readonly Brush SelectedMultipleCellBrush = new SolidColorBrush(Color.FromArgb(204, 204, 175, 124));
        private static readonly Brush SelectedCellBrush = new SolidColorBrush(Color.FromRgb(230, 230, 230));
        private static readonly Brush DragAndDropBrush = new SolidColorBrush(Color.FromRgb(88, 139, 156));
        private static readonly Brush DragAndDropTempBrush = new SolidColorBrush(Color.FromArgb(204, 118, 189, 142));

        #endregion

        #region Fields

        private Border _cell;
        private TextBlock _addressLabel;
        private AddressMapItemMenu _menu;
        private TextBox _addressTextEdit;
        private Rectangle _tempMovedCell;
        private TextBlock _tempMovedAddressLabel;
        private Brush _cellBackground;
        private readonly Canvas _canvas;
        private readonly int _rowsCount;
        private readonly int _colsCount;
        private readonly int _cellSize;
        private readonly List<AddressMapData> _data;
        private ToolTip _toolTip;
        /// <summary>
        /// Canvas point of the last left press; null means no press is pending, which is also how a
        /// double-click stops the following button-up from raising Clicked.
        /// </summary>
        private Point? _dragMousePosition;
        /// <summary>
        /// Canvas top-left of the pressed element, so drag vectors are measured from the cell's
        /// corner rather than from the press point.
        /// </summary>
        private Point _dragCellPosition;
        private int _leftMouseClicksCount;
        private AddressMapCell.States _state;
        /// <summary>
        /// These four flags and StartAddressData are rebuilt together by
        /// UpdateIsAllOrAnyStartEndDataItemFields and steer border sides, width, label visibility,
        /// menu and editing.
        /// </summary>
        private bool _isStartForAllDataItems;
        private bool _isStartForAnyDataItems;
        private bool _isEndForAllDataItems;
        private bool _isEndForAnyDataItems;
        private bool _hasIntersections;

        #endregion

        #region Properties

        public enum States
        {
            Normal,
            Selected,
            DragAndDrop
        }

        /// <summary>
        /// The setter calls OnStateChanged even when the value is unchanged, and that handler
        /// writes to the border, so Redraw must have run before State is set.
        /// </summary>
        public AddressMapCell.States State
        {
            get => _state;
            set
            {
                _state = value;
                OnStateChanged();
            }
        }

        public Point CellPosition { get; }

        public int CellAddress { get; }

        /// <summary>
        /// Zero-based target address set while dragging or after inline editing;
        /// ClearTempMoveCellsAndLabel resets it to 0.
        /// </summary>
        public int TempMovedCellAddress { get; private set; }

        public ReadOnlyCollection<AddressMapData> Data => _data.AsReadOnly();

        /// <summary>
        /// Kept as the same list instance and only cleared and refilled, so a reference held by the
        /// owner stays current.
        /// </summary>
        public List<AddressMapData> StartAddressData { get; }

        #endregion

        #region Events

        public event Action<AddressMapCell> Clicked;

        /// <summary>
        /// Carries the current canvas mouse point and the vector from the cell's top-left corner to
        /// it.
        /// </summary>
        public event Action<AddressMapCell, Point, Vector> Drag;

        public event Action<AddressMapCell, Point> Drop;

        public event Action<List<AddressMapData>> SelectedFromMenuItems;

        #endregion

        #region Constructors & Destructor

        public AddressMapCell(Canvas canvas, List<AddressMapData> data, Point cellPosition, int rowsCount, int colsCount, int cellSize)
        {
            _canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
            _data = data ?? throw new ArgumentNullException(nameof(data));
            StartAddressData = new List<AddressMapData>();
            _rowsCount = rowsCount;
            _colsCount = colsCount;
            _cellSize = cellSize;

            CellPosition = cellPosition;
            // The position is 1-based with X as column and Y as row; with 10 columns, position (3,
            // 2) gives address (1 * 10) + 3 - 1 = 12.
            CellAddress = GetAddressByCellPosition(CellPosition);

            UpdateIsAllOrAnyStartEndDataItemFields();
        }

        #endregion

        #region Cell controls mouse event handlers

        private void Rectangle_MouseMove(object sender, MouseEventArgs e)
        {
            // Only reacts after a press on this cell; without the null check a move with the
            // button held down from elsewhere would start a drag.
            if (_dragMousePosition.HasValue && e.LeftButton == MouseButtonState.Pressed)
            {
                var mousePosition = e.GetPosition(_canvas);
                var dragDistance = Math.Abs((mousePosition - _dragMousePosition.Value).Length);

                // Small jitters under the system drag threshold are ignored so a plain click does
                // not turn into a drag.
                if (dragDistance > SystemParameters.MinimumHorizontalDragDistance)
                {
                    var dragVector = mousePosition - _dragCellPosition;
                    Drag?.Invoke(this, mousePosition, dragVector);
                }
            }
        }

        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is not UIElement uiElement) return;

            var currentLeft = Canvas.GetLeft(uiElement);
            var currentTop = Canvas.GetTop(uiElement);
            _dragCellPosition = new Point(currentLeft, currentTop);
            _dragMousePosition = e.GetPosition(_canvas);

            // Capturing keeps MouseMove and MouseLeftButtonUp coming to this element even when the
            // pointer leaves it during a drag.
            uiElement.CaptureMouse();

            if (e.ClickCount == 2)
            {
                _leftMouseClicksCount = 2;
                OnEditState();
                // Clearing the press point stops the matching button-up from raising Clicked and
                // stops MouseMove from starting a drag while the editor is open.
                _dragMousePosition = null;
            }
            else
                _leftMouseClicksCount = 1;

            e.Handled = true;
        }

        private void Rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is not UIElement uiElement) return;

            // A press followed by a release without the owner switching to drag state counts as a
            // click; once the owner has set DragAndDrop, the release is a drop at the canvas
            // point.
            if (_dragMousePosition.HasValue && State != States.DragAndDrop)
            {
                Clicked?.Invoke(this);
                e.Handled = true;
            }
            else if (State == AddressMapCell.States.DragAndDrop)
            {
                Drop?.Invoke(this, e.GetPosition(_canvas));
                e.Handled = true;
            }
            else if (_leftMouseClicksCount == 2)
                e.Handled = true;

            // Runs on every release path so the capture taken on button-down is always given back.
            _dragMousePosition = null;
            uiElement.ReleaseMouseCapture();
        }

        private void Cell_MouseEnter(object sender, MouseEventArgs e)
        {
            ShowMenuButton();
        }

        private void Cell_MouseLeave(object sender, MouseEventArgs e)
        {
            HideMenuButton();
        }

        /// <summary>
        /// Keeps the menu visible when the pointer moves from the cell onto the menu, since leaving
        /// the cell has just hidden it.
        /// </summary>
        private void MenuButton_MouseEnter(object sender, MouseEventArgs e)
        {
            ShowMenuButton();
        }

        private void AddressTextEdit_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                EditCompleted();
        }

        private void AddressTextEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            EditCompleted();
        }

        #endregion

        /// <summary>
        /// Call after any data change; the add, set and remove methods only refresh the flags and
        /// never redraw.
        /// </summary>
        public void Redraw(bool intersection)
        {
            _hasIntersections = intersection;
            UpdateIsAllOrAnyStartEndDataItemFields();
            _cellBackground = intersection ? MultipleCellBrush : NormalCellBrush;
            // The brush is a static instance shared by every cell that uses it, so this opacity is
            // written to that shared brush, not to a per-cell copy.
            _cellBackground.Opacity = 55 + (20 * _data.Count);

            RedrawCell();
            RedrawLabel();
            SetTooltip();
        }

        public bool CanMoveCell(int address)
        {
            // Valid addresses run from 0 to rows * columns - 1; a 4 by 10 grid accepts 0 to 39.
            return address >= 0 && address < _rowsCount * _colsCount;
        }

        public void MoveTempCell(int сellAddress, bool updateLabel)
        {
            TempMovedCellAddress = сellAddress;

            if (_tempMovedCell == null)
                CreateTempMovedCellsAndLabel();

            // GetCellPositionByAddress returns the row in X and the column in Y, the reverse of
            // CellPosition, so X feeds top and Y feeds left here.
            var position = GetCellPositionByAddress(сellAddress);
            _tempMovedCell.Tag = position;
            var top = ((position.X - 1) * _cellSize) + 1;
            var left = (position.Y - 1) * _cellSize;
            // Matches the one-pixel left shift RedrawCell gives a cell where every item starts.
            if (_isStartForAllDataItems) left++;

            Canvas.SetTop(_tempMovedCell, top);
            Canvas.SetLeft(_tempMovedCell, left);

            if (updateLabel)
                UpdateAddressLabel(_tempMovedAddressLabel, сellAddress);
        }

        public void ClearTempMoveCellsAndLabel()
        {
            TempMovedCellAddress = 0;
            _canvas.Children.Remove(_tempMovedCell);
            _tempMovedCell = null;
            _canvas.Children.Remove(_tempMovedAddressLabel);
            _tempMovedAddressLabel = null;
        }

        public void AddDataToCell(params AddressMapData[] data)
        {
            foreach (var addressMapData in data)
            {
                // Duplicates are skipped by the list's equality check, so adding an item twice
                // keeps one copy.
                if (!_data.Contains(addressMapData))
                    _data.Add(addressMapData);
            }

            UpdateIsAllOrAnyStartEndDataItemFields();
        }

        public void SetDataToCell(List<AddressMapData> data)
        {
            _data.Clear();
            _data.AddRange(data);
            UpdateIsAllOrAnyStartEndDataItemFields();
        }

        public void RemoveDataFromCell(params AddressMapData[] data)
        {
            foreach (var addressMapData in data)
            {
                _data.Remove(addressMapData);
            }

            UpdateIsAllOrAnyStartEndDataItemFields();
        }

        public Point GetCellPositionOnCanvas()
        {
            var x = Canvas.GetLeft(_cell);
            var y = Canvas.GetTop(_cell);

            return new Point(x, y);
        }

        /// <summary>
        /// Reads the border's canvas placement, so it needs a prior Redraw that created and placed
        /// the border.
        /// </summary>
        public bool IsInRectangle(Rect rect)
        {
            var left = Canvas.GetLeft(_cell);
            var top = Canvas.GetTop(_cell);

            var cellRect = new Rect(left, top, _cell.Width, _cell.Height);

            if (rect.IntersectsWith(cellRect))
                return true;

            return false;
        }

        public void Clear()
        {
            // The border and the label share the same handlers, so both are detached before they
            // leave the canvas.
            UnSubscribeCellEvents(_cell);
            _canvas.Children.Remove(_cell);

            if (_addressLabel != null)
            {
                UnSubscribeCellEvents(_addressLabel);
                _canvas.Children.Remove(_addressLabel);
            }

            if (_menu != null)
            {
                _menu.MouseEnter -= MenuButton_MouseEnter;
                _menu.MouseLeave -= Cell_MouseLeave;
                _menu.SelectionChanged -= MenuOnSelectionChanged;
            }
        }

        private void SetTooltip()
        {
            // Built once; the content keeps the address from creation, shown 1-based, and is
            // shared by the border and the label.
            if (_toolTip is not null) return;

            _toolTip = new ToolTip
            {
                PlacementTarget = _cell,
                Content = $"Address: {CellAddress + 1}"
            };

            _cell.ToolTip = _toolTip;
            _addressLabel.ToolTip = _toolTip;
        }

        private void ShowMenuButton()
        {
            // The menu appears only when a range starts in this cell and more than one item is
            // held, since one item has nothing to choose between.
            if (!_isStartForAnyDataItems || _data.Count <= 1) return;

            if (_menu == null)
            {
                _menu = new AddressMapItemMenu()
                {
                    Width = 8,
                    Height = 8,
                };

                _menu.MouseEnter += MenuButton_MouseEnter;
                _menu.MouseLeave += Cell_MouseLeave;
                _menu.SelectionChanged += MenuOnSelectionChanged;

                // Puts the menu in the cell's top-right corner; with cell size 40 and column 3,
                // left is 120 - 8 - 2 - 1 = 109.
                var left = CellPosition.X * _cellSize - _menu.Width - BorderWidth - 1;
                var top = (CellPosition.Y - 1) * _cellSize - 1;
                Canvas.SetTop(_menu, top + TopLabelMargin);
                Canvas.SetLeft(_menu, left);
                _canvas.Children.Add(_menu);
            }

            // The item list is rebuilt on every show so it reflects data changed since the menu
            // was created.
            _menu.AddressItems = new ObservableCollection<AddressMapData>(_data);

            // Raised above the cell and label so the menu stays clickable where they overlap.
            Panel.SetZIndex(_menu, 10);
            _menu.Visibility = Visibility.Visible;
        }

        private void MenuOnSelectionChanged(List<AddressMapData> selectedItems)
        {
            SelectedFromMenuItems?.Invoke(selectedItems);
        }

        private void HideMenuButton()
        {
            if (_menu != null)
                _menu.Visibility = Visibility.Collapsed;
        }

        #region Draw cell and label

        private void RedrawCell()
        {
            if (_cell == null)
            {
                _cell = new Border();
                SubscribeCellEvents(_cell);
            }

            // With no data the border leaves the canvas, but the object and its handlers are kept
            // for reuse on a later Redraw.
            if (_data.Count == 0)
            {
                _canvas.Children.Remove(_cell);
                return;
            }

            // get border width
            int width;
            // Any reverse item gives the whole cell the purple, thicker border.
            if (_data.Any(x => x.IsReverse))
            {
                _cell.BorderBrush = StrokeReverseCellBrush;
                width = ReverseDataBorderWidth;
            }
            else
            {
                _cell.BorderBrush = StrokeCellBrush;
                width = BorderWidth;
            }

            //calc cell width, left and top
            _cell.Width = _cellSize;
            // Trimming a pixel where every item starts or ends leaves a visible gap between
            // neighbouring ranges; the left shift below keeps the trimmed cell aligned.
            if (_isStartForAllDataItems) _cell.Width -= 1;
            if (_isEndForAllDataItems) _cell.Width -= 1;
            _cell.Height = _cellSize - 2;
            _cell.Background = _cellBackground;
            var opacity = 55 + (20 * _data.Count);
            _cell.Background.Opacity = opacity;

            // A left edge is drawn only where a range starts and a right edge only where one ends,
            // so the cells of one range read as one bar; a cell that both starts and ends a range
            // gets a 1-pixel right edge.
            if (_isStartForAnyDataItems && _isEndForAnyDataItems)
                _cell.BorderThickness = new Thickness(width, width, 1, width);
            else if (_isStartForAnyDataItems)
                _cell.BorderThickness = new Thickness(width, width, 0, width);
            else if (_isEndForAnyDataItems)
                _cell.BorderThickness = new Thickness(0, width, width, width);
            else
                _cell.BorderThickness = new Thickness(0, width, 0, width);


            // With cell size 40 at column 3, row 2 and every item starting here, top is 41, left
            // is 80 + 1 = 81 and width is 39.
            var top = ((CellPosition.Y - 1) * _cellSize) + 1;
            var left = (CellPosition.X - 1) * _cellSize;
            if (_isStartForAllDataItems) left++;
            Canvas.SetTop(_cell, top);
            Canvas.SetLeft(_cell, left);

            if (!_canvas.Children.Contains(_cell))
                _canvas.Children.Add(_cell);
        }

        private void RedrawLabel()
        {
            if (_addressLabel == null)
            {
                _addressLabel = new TextBlock
                {
                    Text = (CellAddress + 1).ToString(),
                    FontSize = LabelTextSize,
                    Width = _cellSize,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextAlignment = TextAlignment.Center,
                    FontWeight = FontWeights.Light,
                    Foreground = new SolidColorBrush(Color.FromRgb(81, 81, 81))
                };

                SubscribeCellEvents(_addressLabel);
            }

            if (_data.Count == 0)
            {
                _canvas.Children.Remove(_addressLabel);
                return;
            }

            // The address text appears only on cells where a range starts, so a range shows one
            // label at its first address.
            if (_isStartForAnyDataItems)
            {
                if (!_canvas.Children.Contains(_addressLabel))
                    _canvas.Children.Add(_addressLabel);

                UpdateAddressLabel(_addressLabel, CellAddress);
            }
            else _canvas.Children.Remove(_addressLabel);
        }

        #endregion

        private void OnStateChanged()
        {
            switch (State)
            {
                // Returning to Normal first commits any open inline edit, then restores the
                // background chosen by Redraw.
                case States.Normal:
                default:
                    EditCompleted();
                    _cell.Background = _cellBackground;
                    break;
                case States.Selected:
                    // Intersecting cells get a separate selected brush so overlap stays visible
                    // while selected.
                    _cell.Background = _hasIntersections ? SelectedMultipleCellBrush : SelectedCellBrush;
                    break;
                case States.DragAndDrop:
                    _cell.Background = DragAndDropBrush;
                    EditCompleted();
                    break;
            }
        }

        private void CreateTempMovedCellsAndLabel()
        {
            // Copies the border's current size and the label's styling, so it needs a prior Redraw
            // that created both.
            _tempMovedCell = new Rectangle
            {
                Width = _cell.Width,
                Height = _cell.Height,
                Fill = DragAndDropTempBrush
            };

            _canvas.Children.Add(_tempMovedCell);

            _tempMovedAddressLabel = new TextBlock
            {
                Height = _addressLabel.Height,
                Width = _addressLabel.Width,
                FontSize = _addressLabel.FontSize,
                HorizontalAlignment = _addressLabel.HorizontalAlignment,
                VerticalAlignment = _addressLabel.VerticalAlignment,
                TextAlignment = _addressLabel.TextAlignment,
                FontWeight = _addressLabel.FontWeight,
                Foreground = _addressLabel.Foreground
            };

            _canvas.Children.Add(_tempMovedAddressLabel);
        }

        private void UpdateAddressLabel(TextBlock addressLabel, int address)
        {
            if (addressLabel == null) return;

            // Addresses are stored zero-based and shown 1-based.
            addressLabel.Text = (address + 1).ToString();

            var position = GetCellPositionByAddress(address);
            var top = ((position.X - 1) * _cellSize) + 1;
            var left = ((position.Y - 1) * _cellSize) + 1;
            Canvas.SetTop(addressLabel, top + TopLabelMargin);
            Canvas.SetLeft(addressLabel, left);
        }

        private void OnEditState()
        {
            // Editing is only offered where a range starts, matching where the label appears.
            if (!_isStartForAnyDataItems) return;

            _addressTextEdit = new TextBox { Width = _cellSize, FontSize = LabelTextSize };
            _addressTextEdit.LostFocus += AddressTextEdit_LostFocus;
            _addressTextEdit.KeyUp += AddressTextEdit_KeyUp;
            _addressTextEdit.Text = (CellAddress + 1).ToString();

            var left = (CellPosition.X - 1) * _cellSize + 1;
            var top = ((CellPosition.Y - 1) * _cellSize) + 1;
            Canvas.SetTop(_addressTextEdit, top + TopLabelMargin);
            Canvas.SetLeft(_addressTextEdit, left + 3);
            _canvas.Children.Add(_addressTextEdit);
            // Selecting all lets the first keystroke replace the current address.
            _addressTextEdit.SelectAll();
            _addressTextEdit.Focus();
        }

        private void EditCompleted()
        {
            if (_addressTextEdit is null)
                return;

            // The text is read before the box is detached and removed.
            var cellAddress = _addressTextEdit.Text;

            _addressTextEdit.LostFocus -= AddressTextEdit_LostFocus;
            _addressTextEdit.KeyUp -= AddressTextEdit_KeyUp;
            _canvas.Children.Remove(_addressTextEdit);
            // Nulling the editor before setting State matters: State = Normal calls
            // OnStateChanged, which calls back here and now returns at once instead of looping.
            _addressTextEdit = null;

            // Typing 15 sets TempMovedCellAddress to 14 and raises Drop with an empty point; text
            // that does not parse raises nothing and only returns to Normal.
            if (int.TryParse(cellAddress, out var address))
            {
                TempMovedCellAddress = address - 1;
                Drop?.Invoke(this, new Point());
            }

            State = States.Normal;
        }

        private void UpdateIsAllOrAnyStartEndDataItemFields()
        {
            StartAddressData.Clear();
            // The "all" flags start true and are cleared by the first item that breaks them, so
            // with no data both "all" flags stay true and both "any" flags stay false.
            _isStartForAllDataItems = true;
            _isStartForAnyDataItems = false;
            _isEndForAllDataItems = true;
            _isEndForAnyDataItems = false;

            foreach (var item in _data)
            {
                if (item.StartAddress == CellAddress)
                {
                    StartAddressData.Add(item);
                    _isStartForAnyDataItems = true;
                }
                else
                {
                    _isStartForAllDataItems = false;
                }

                // A range's last address is start + count - 1; start 10 with 3 cells ends at 12.
                if (item.StartAddress + item.CellsCount - 1 == CellAddress)
                    _isEndForAnyDataItems = true;
                else
                {
                    _isEndForAllDataItems = false;
                }
            }
        }

        private int GetAddressByCellPosition(Point cellPoint)
        {
            var address = ((cellPoint.Y - 1) * _colsCount) + cellPoint.X;
            return (int)address - 1;
        }

        private Point GetCellPositionByAddress(int address)
        {
            // Shifts to 1-based so the row count is a ceiling division; with 10 columns, address
            // 12 gives index 13, row 2, column 13 - 10 = 3.
            var pointIndex = address + 1;

            var x = pointIndex / _colsCount;
            if (pointIndex % _colsCount != 0) x++;

            var y = pointIndex - ((x - 1) * _colsCount);

            return new Point(x, y);
        }

        /// <summary>
        /// The border and label both get these handlers so pressing or hovering the label acts like
        /// the cell itself.
        /// </summary>
        private void SubscribeCellEvents(FrameworkElement control)
        {
            control.MouseLeftButtonDown += Rectangle_MouseLeftButtonDown;
            control.MouseLeftButtonUp += Rectangle_MouseLeftButtonUp;
            control.MouseMove += Rectangle_MouseMove;
            control.MouseEnter += Cell_MouseEnter;
            control.MouseLeave += Cell_MouseLeave;
        }

        private void UnSubscribeCellEvents(FrameworkElement control)
        {
            control.MouseLeftButtonDown -= Rectangle_MouseLeftButtonDown;
            control.MouseLeftButtonUp -= Rectangle_MouseLeftButtonUp;
            control.MouseMove -= Rectangle_MouseMove;
            control.MouseEnter -= Cell_MouseEnter;
            control.MouseLeave -= Cell_MouseLeave;
        }
    }
}
