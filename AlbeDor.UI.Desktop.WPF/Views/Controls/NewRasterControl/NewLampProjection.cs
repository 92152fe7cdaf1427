/*
 * Draws one lamp projection as a small Border cell on a shared Canvas and turns left-button
 * presses, moves and releases on it into Clicked, Drag and DropEnd events for the owner. The cell
 * is added to the canvas in the constructor, placed only by Redraw from a grid position times the
 * cell size, and taken off again by Clear. While a drag is under way the owner sets TempPoint and
 * calls MoveTempCell to show a ghost rectangle, which ClearTempMoveCellsAndLabel later removes.
 * State drives the background brush, and Redraw switches to a second pair of brushes when other
 * lamps share the same cell.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using AlbeDor.Model.Base;
using AlbeDor.Model.LT;
using Brushes = System.Windows.Media.Brushes;
using Panel = System.Windows.Controls.Panel;
using ToolTip = System.Windows.Controls.ToolTip;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.NewRasterControl
{
    /// <summary>
    /// Лампочка на таймлайне.
    /// </summary>
    public class NewLampProjection : UserControl
    {
        /// <summary>
        /// Normal and Locked show the same brush; Locked also makes the cell ignore the press that
        /// would start a drag.
        /// </summary>
        public enum States
        {
            Normal,
            Selected,
            DragAndDrop,
            Locked
        }
        
        private static readonly Brush SelectedCellBrush;
        private static readonly Brush DragAndDropBrush;
        private static readonly Brush DragAndDropTempBrush;
        private static readonly Brush NormalCellBrush;

        private static readonly Brush MultipleCellBrush;
        private static readonly Brush SelectedMultipleCellBrush;
        private static readonly Brush MultipleStrokeCellBrush;
        private readonly Border _cell;
        /// <summary>
        /// Ghost rectangle shown while dragging; null until MoveTempCell first needs it, and again
        /// after ClearTempMoveCellsAndLabel.
        /// </summary>
        private Rectangle _tempMovedCell;

        /// <summary>
        /// Always NormalCellBrush; Redraw falls back to it for every state except Selected.
        /// </summary>
        private readonly Brush _cellBackground;

        /// <summary>
        /// Canvas point of the last accepted left press; null when no press is in progress, which
        /// makes MouseMove ignore movement.
        /// </summary>
        private Point? _dragMousePosition;
        /// <summary>
        /// Set to the same point as the press position; Drag reports movement relative to it.
        /// </summary>
        private Point _dragCellPosition;
        private readonly Canvas _canvas;
        private readonly int _cellSize;
        private States _state;
        private bool _isSelectedOnScene;
        public readonly int NumInMultipoint;
        public readonly int LampId;
        public readonly int IndexInProjection;
        private readonly SceneManager _sceneManager;

        /// <summary>
        /// All instances share these brushes, so they are frozen: a frozen Freezable cannot change
        /// and can be used from any thread. Alpha 204 gives the cell fills about 80% opacity, while
        /// the drag brush and the stroke brush are opaque.
        /// </summary>
        static NewLampProjection()
        {
            SelectedCellBrush = new SolidColorBrush(Color.FromArgb(204, 118, 189, 142));
            DragAndDropBrush = new SolidColorBrush(Color.FromRgb(88, 139, 156));
            DragAndDropTempBrush = new SolidColorBrush(Color.FromArgb(204, 118, 189, 142));
            NormalCellBrush = new SolidColorBrush(Color.FromArgb(204, 191, 191, 191));

            MultipleCellBrush = new SolidColorBrush(Color.FromArgb(204, 205, 157, 72));
            SelectedMultipleCellBrush = new SolidColorBrush(Color.FromArgb(204, 204, 175, 124));
            MultipleStrokeCellBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                
            SelectedCellBrush.Freeze();
            DragAndDropBrush.Freeze();
            DragAndDropTempBrush.Freeze();
            NormalCellBrush.Freeze();

            MultipleCellBrush.Freeze();
            SelectedMultipleCellBrush.Freeze();
            MultipleStrokeCellBrush.Freeze();
        }

        public NewLampProjection(SceneManager sceneManager, Canvas canvas, int indexinprojection, ref LampProjection data, System.Windows.Point cellPosition, int cellSize, int intersectedLampsCount, bool canBeDragged, int lampid, int numinmultipoint)
        {
            _sceneManager = sceneManager;
            _canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
            Data = data;
            CellPosition = cellPosition;
            _cellSize = cellSize;

            _cellBackground = NormalCellBrush;
            NumInMultipoint = numinmultipoint;
            LampId = lampid;
            this.IntersectedLampsCount = intersectedLampsCount;
            IndexInProjection = indexinprojection;
            _cell = new Border();
            SubscribeCellEvents(_cell);
            // When canBeDragged is true the cell starts Locked. Otherwise the state stays at its
            // default Normal, and because the setter only acts on a change, no brush is applied
            // until Redraw.
            if (canBeDragged)
            {
                State = States.Locked;
            }

            // The cell is 2 px smaller than a grid cell; Redraw shifts it by 1 px, leaving a 1 px
            // gap on every side.
            _cell.Width = _cellSize - 2;
            _cell.Height = _cellSize - 2;
            _canvas.Children.Add(_cell);
        }
        public void UpdateToolTip()
        {
            // Looks the lamp up through the scene manager on each call; if the id no longer
            // resolves to a lamp, the tooltip is removed.
            var lamp = _sceneManager.GetLCObjectById(LampId) as AlbeDor.Model.Entities.Drawable.LCLamp;
            if (lamp == null)
            {
                _cell.ToolTip = null;
                return;
            }
            string tooltiptext = $"{lamp.Name} #{NumInMultipoint + 1}\nFootprint {lamp.LampDescriptor!.Colors.Count} ";
            // When other lamps share this cell the name text is replaced by a count that includes
            // this lamp, e.g. 2 intersected lamps give Lamps in projection: 3.
            if (IntersectedLampsCount > 0)
            {
                tooltiptext = $"Lamps in projection: {this.IntersectedLampsCount+1}";
            } 

            _cell.ToolTip = new ToolTip { PlacementTarget = _cell, Content = $"{tooltiptext}" };

        }

        /// <summary>
        /// Raises Drag only when a press was accepted, the state is Selected or DragAndDrop, the
        /// left button is still down and the pointer has moved further than the smaller of the
        /// system's horizontal and vertical drag distances.
        /// </summary>
        private void Rectangle_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragMousePosition.HasValue)
                if (State == States.Selected || State == States.DragAndDrop)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        Point dragMousePosition = e.GetPosition(_canvas);
                        Vector absoluteDrag = dragMousePosition - _dragMousePosition.Value;
                        double absLen = Math.Abs(absoluteDrag.Length);
                        if (absLen > SystemParameters.MinimumHorizontalDragDistance ||
                            absLen > SystemParameters.MinimumVerticalDragDistance)
                        {
                            // Offset from the press point rather than from the previous move, so
                            // each Drag carries the total movement so far.
                            Vector relativeDrag = dragMousePosition - _dragCellPosition;
                            Drag?.Invoke(this, dragMousePosition, relativeDrag);
                        }
                    }
                }
        }

        /// <summary>
        /// Clicked fires on every left release over this cell, including one that ended a drop and
        /// one on a Locked cell; Drag fires repeatedly during movement; DropEnd fires only when the
        /// release happens in DragAndDrop.
        /// </summary>
        public event Action<NewLampProjection>? Clicked;
        public event Action<NewLampProjection, Point, Vector>? Drag;
        public event Action<NewLampProjection, Point>? DropEnd;

        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Locked cells ignore the press, so no drag origin is recorded and MouseMove never
            // raises Drag for them.
            if (!(sender is UIElement control) || State == States.Locked)
            {
                return;
            }

            _dragMousePosition = e.GetPosition(_canvas);
            _dragCellPosition = _dragMousePosition.Value;
            // Capturing the mouse keeps move and release events coming to this cell after the
            // pointer leaves it; marking the event handled stops it from bubbling up to the
            // canvas.
            control.CaptureMouse();
            e.Handled = true;
        }

        private void Rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is UIElement control))
            {
                return;
            }

            // DropEnd is raised before Clicked and carries the release point in canvas
            // coordinates.
            if (State == States.DragAndDrop)
            {
                DropEnd?.Invoke(this, e.GetPosition(_canvas));
                e.Handled = true;
            }

            // Clearing the origin ends the drag, so later moves without a new press raise nothing.
            _dragMousePosition = null;
            control.ReleaseMouseCapture();
            Clicked?.Invoke(this);
        }

        public States State
        {
            get => _state;
            set
            {
                // Equal values return early, so OnStateChanged runs only on a real change.
                if (_state == value)
                {
                    return;
                }

                _state = value;
                OnStateChanged();
            }
        }

        public LampProjection Data { get; }
       

        /// <summary>
        /// Canvas position in pixels for the ghost rectangle, unlike CellPosition, which is in grid
        /// cells.
        /// </summary>
        public System.Windows.Point TempPoint { get; set; }

        /// <summary>
        /// Grid coordinates; Redraw multiplies them by the cell size.
        /// </summary>
        public System.Windows.Point CellPosition { get; set; }

        public bool IsSelectedOnScene
        {
            get => _isSelectedOnScene;
            set => _isSelectedOnScene = value;
        }
        public int IntersectedLampsCount { get; set; }

        public bool TopInStack { get; set; }

        private void OnStateChanged()
        {
            // Guards against calls made before the constructor has created the cell.
            if (_cell is null)
                return;

            switch (State)
            {
                case States.Selected:
                    _cell.Background = SelectedCellBrush;
                    break;
                case States.DragAndDrop:
                    _cell.Background = DragAndDropBrush;
                    break;
                case States.Normal:
                    _cell.Background = NormalCellBrush;
                    break;
                case States.Locked:
                default:
                    _cell.Background = NormalCellBrush;
                    break;
            }
        }

        public void Redraw()
        {
            if (Data == null)
            {
                _canvas.Children.Remove(_cell);
                return;
            }

           

             // The brush depends only on Selected versus any other state, so a DragAndDrop brush
             // set by OnStateChanged is replaced by the normal one here.
             _cell.Background = State == States.Selected  ? SelectedCellBrush : _cellBackground;

            //отображение основных данных в плашке из setting rastr
            if (IntersectedLampsCount > 0)
            {
                // Cells shared by several lamps use the multiple-lamp brushes and a black border
                // brush in place of the ones above.
                if(State==States.Selected)
                    _cell.Background = SelectedMultipleCellBrush;
                else
                    _cell.Background = MultipleCellBrush;
                _cell.BorderBrush = MultipleStrokeCellBrush;
            }

            // Example: CellPosition (3, 2) with cell size 20 puts the cell at left 61, top 41, an
            // 18 px square inside the 20 px grid square.
            double top = CellPosition.Y * _cellSize;
            double left = CellPosition.X * _cellSize;
            Canvas.SetTop(_cell, top+1);
            Canvas.SetLeft(_cell, left+1);
        }

        public void ClearTempMoveCellsAndLabel()
        {
           // Leaves the canvas and the lazily created field ready for MoveTempCell to build a
           // fresh ghost.
           _canvas.Children.Remove(_tempMovedCell);
          _tempMovedCell = null;
        }

        private void SubscribeCellEvents(IInputElement control)
        {
            control.MouseLeftButtonDown += Rectangle_MouseLeftButtonDown;
            control.MouseLeftButtonUp += Rectangle_MouseLeftButtonUp;
            control.MouseMove += Rectangle_MouseMove;
        }

        private void UnSubscribeCellEvents(IInputElement control)
        {
            control.MouseLeftButtonDown -= Rectangle_MouseLeftButtonDown;
            control.MouseLeftButtonUp -= Rectangle_MouseLeftButtonUp;
            control.MouseMove -= Rectangle_MouseMove;
        }

        public void Clear()
        {
            // Detaches the handlers and removes the cell; the ghost rectangle is removed only by
            // ClearTempMoveCellsAndLabel.
            UnSubscribeCellEvents(_cell);
            _canvas.Children.Remove(_cell);
        }

        public System.Windows.Point GetCellPositionOnCanvas()
        {
            // Returns the position set by the last Redraw, including the 1 px offset; before any
            // Redraw, WPF returns NaN for both.
            double left = Canvas.GetLeft(_cell);
            double top = Canvas.GetTop(_cell);

            return new System.Windows.Point(left, top);
        }

        public void MoveTempCell()
        {
           // Creates the ghost on first use, then places it 1 px inside TempPoint to match the
           // offset Redraw gives the real cell.
           if (_tempMovedCell is null)
            {
               CreateTempMovedCells();
             }

           if (_tempMovedCell is null)
               return;

            Canvas.SetTop(_tempMovedCell, TempPoint.Y +1);
            Canvas.SetLeft(_tempMovedCell, TempPoint.X +1);
        }

        private void CreateTempMovedCells()
        {
           
                // The ghost copies the cell's size and uses the translucent drag fill.
                _tempMovedCell = new Rectangle
                {
                    Width = _cell.Width,
                    Height = _cell.Height,
                    Fill = DragAndDropTempBrush
                };

                _canvas.Children.Add(_tempMovedCell);


        }

        /// <summary>
        /// Проверка на попадание рамки выделения в плашки миллисекунд.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public bool IsInRectangle(System.Windows.Rect rect)
        {
            // Hit-tests the cell's placed bounds against a selection rectangle in canvas
            // coordinates, so it depends on Redraw having positioned the cell.
            double left = Canvas.GetLeft(_cell);
            double top = Canvas.GetTop(_cell);

            Rect cell = new Rect(left, top, _cell.Width, _cell.Height);
            return rect.IntersectsWith(cell);
        }
    }
}
