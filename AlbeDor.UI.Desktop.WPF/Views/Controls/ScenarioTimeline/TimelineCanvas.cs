/*
 * Draws a scenario timeline on a WPF canvas: a ruler, a grid of master rows with their items, and
 * a playback marker. The ruler is created first and shared with the grid, the move manager, the
 * drag-drop manager and the playback, so they all convert between x positions and time the same
 * way. The host forwards pointer input through the My* methods, which store the position, wheel
 * step or horizontal step in fields and then pass an event to the state machine. The action
 * methods act on those stored values rather than on parameters. Scroll offsets and extents are
 * exposed as properties, and width, height and horizontal offset raise PropertyChanged for
 * bindings.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;
using ITimeline = AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines.ITimeline;
using AlbeDor.Model.Base;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline
{
    
    /// <summary>
    /// Keeps the pointer position and scroll offsets, and turns them into a row index and a time
    /// before calling the grid, managers or playback.
    /// </summary>
    class TimelineCanvas : Canvas, INotifyPropertyChanged
    {
        private readonly StateMachine _stateMachine;
        private readonly MoveManager _moveManager;
        private readonly DragDropManager _dragAndDropManager;
        private readonly TimelineRuler _ruler;
        private readonly TimelinePlayBack _playback;
        private readonly TimelineGrid _timelineGrid;
        private double _verticalPosition;
        private double _horizontalPosition;
        private double _fullHeight;
        private double _fullWidth;
        /// <summary>
        /// Horizontal distance of the last accepted mouse move, previous X minus new X, so moving
        /// the pointer right gives a negative value; MoveRuler consumes it.
        /// </summary>
        private double _stepX;
        /// <summary>
        /// Set by MyMouseWheel or ScaleRulerButtonClick just before ScaleRuler reads it.
        /// </summary>
        private int _wheelStep;
        private bool _isPlay;
        /// <summary>
        /// Last pointer position in canvas coordinates; every row, time and hit lookup reads it.
        /// </summary>
        private Point _mousePosition;
        private ObservableCollection<ITimeline> _masterSource;
        /// <summary>
        /// Canvas size from TimelineSizeChanged, used by HitTest to decide whether the pointer is
        /// over the grid.
        /// </summary>
        private Size _actualSize;
        public event PropertyChangedEventHandler PropertyChanged;

        
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private readonly SolidColorBrush _borderBrush = new(Color.FromRgb(138, 138, 138));
        private readonly SolidColorBrush _foreground = Brushes.White;
        private readonly SolidColorBrush _background = new(Color.FromRgb(41, 48, 56));
        private readonly Thickness _padding = new(10, 2, 10, 2);
        private readonly Thickness _border = new(1);
        private TextBlock _rasterName;
        private Popup _toolTipPopup;
        
        public TimelineCanvas()
        {
            // The ruler and playback share this margin, and the grid's top offset is the ruler
            // height, so grid rows start directly below the ruler.
            var argmentsThickness = new Thickness(10, 5, 10, 5);
            _ruler = new TimelineRuler(argmentsThickness);
            Thickness borderOffset = new(argmentsThickness.Left, _ruler.Height, argmentsThickness.Right, 5);
            _moveManager = new MoveManager(_ruler);
            _dragAndDropManager = new DragDropManager(_ruler);
            _timelineGrid = new TimelineGrid(this, _ruler, _moveManager, _dragAndDropManager, borderOffset);
            _playback = new TimelinePlayBack(_ruler, argmentsThickness);
            _stateMachine = new StateMachine(this);
            
            InitTooltip();
        }

        private void InitTooltip()
        {
            // Each freeze is guarded by CanFreeze, so a brush that cannot be frozen is left as it
            // is.
            if (_borderBrush.CanFreeze) _borderBrush.Freeze();

            if (_foreground.CanFreeze) _foreground.Freeze();

            if (_background.CanFreeze) _background.Freeze();

            _rasterName = new TextBlock { Foreground = _foreground };

            // StaysOpen keeps the popup from closing on outside clicks; it is closed only by
            // MyMouseLeave and TooltipUpdate.
            _toolTipPopup = new Popup
            {
                Placement = PlacementMode.Mouse,
                StaysOpen = true,
                Child = new Border
                {
                    BorderBrush = _borderBrush,
                    Padding = _padding,
                    BorderThickness = _border,
                    Child = _rasterName,
                    Background = _background
                }
            };
        }

        public void MyMouseLeave()
        {
            _toolTipPopup.IsOpen = false;
        }

        /// <summary>
        /// Closes the popup first and reopens it only when the first item in the row under the
        /// pointer belongs to a TrackLine with a non-empty RasterName, so the tooltip is placed at
        /// the current mouse position each time.
        /// </summary>
        private void TooltipUpdate()
        {
            _toolTipPopup.IsOpen = false;
            int selectedRow = SelectedRowFromY(_mousePosition.Y);

            var item = _timelineGrid.GetChildren(selectedRow).FirstOrDefault();

            if (item != null && item.Parent?.Context is TrackLine raster && !string.IsNullOrEmpty(raster.RasterName))
            {
                _rasterName.Text = raster.RasterName;
                _toolTipPopup.IsOpen = true;
            }
        }
        

        /// <summary>
        /// These three flags are set only in OnMasterSourceChange and raise no PropertyChanged.
        /// </summary>
        public bool ForwardBtnEnable { get; private set; }

        public bool BackwardBtnEnable { get; private set; }

        public bool PlayBtnEnable { get; private set; }

        public long MaxDuration
        {
            get => _ruler.MaxDuration;
            set
            {
                if (_ruler.MaxDuration != value)
                {
                    _ruler.MaxDuration = value;
                }
            }
        }

        /// <summary>
        /// Changes of 0.01 or less are ignored. The new offset goes to the grid and the playback,
        /// then the canvas is redrawn; no change notification is raised.
        /// </summary>
        public double VerticalPosition
        {
            get => _verticalPosition;
            set
            {
                if (Math.Abs(_verticalPosition - value) > 0.01)
                {
                    _verticalPosition = value;
                    _timelineGrid.UpdateScrollVerticalPosition(value);
                    _playback.UpdateScrollVerticalPosition(value);
                    UpdateControl();
                }
            }
        }

        /// <summary>
        /// Changes of 0.01 or less are ignored; a real change moves the ruler and recalculates the
        /// grid and the playback before the redraw.
        /// </summary>
        public double HorizontalPosition
        {
            get => _horizontalPosition;
            set
            {
                if (Math.Abs(_horizontalPosition - value) > 0.01)
                {
                    _horizontalPosition = value;
                    OnHorizontalPositionChanged();
                    UpdateControl();
                }
            }
        }

        /// <summary>
        /// Any difference is applied here, with no tolerance, and triggers a recalculation of the
        /// grid and the playback plus a change notification.
        /// </summary>
        public double FullHeight
        {
            get => _fullHeight;
            set
            {
                if (Math.Abs(_fullHeight - value) > 0)
                {
                    _fullHeight = value;

                    _timelineGrid.RecalculateDrawingItems();
                    _playback.RecalculateDrawingItems();

                    NotifyPropertyChanged(nameof(FullHeight));
                    UpdateControl();
                }
            }
        }

        public double FullWidth
        {
            get => _fullWidth;
            set
            {
                if (Math.Abs(_fullWidth - value) > 0)
                {
                    _fullWidth = value;
                    NotifyPropertyChanged(nameof(FullWidth));
                    UpdateControl();
                }
            }
        }



        public ICommand RewindCommand { get; set; }
        public ICommand StopCommand { get; set; }

        /// <summary>
        /// No equality check, so every assignment redraws the canvas.
        /// </summary>
        public long ElapsedTicks
        {
            get => _playback.ElapsedTicks;
            set
            {
                _playback.ElapsedTicks = value;
                UpdateControl();
            }
        }

        public bool IsPlay
        {
            get => _isPlay;
            set
            {
                if (_isPlay != value)
                {
                    _isPlay = value;
                    _playback.SetIsPlay(value);

                    // Stopping playback puts the state machine back to its initial state.
                    if (!_isPlay)
                        _stateMachine.ResetState();
                }
            }
        }

        /// <summary>
        /// The old collection is unsubscribed before the swap, so its changes stop rebuilding the
        /// grid. The rebuild runs before the new collection is subscribed.
        /// </summary>
        public ObservableCollection<ITimeline> MasterSource
        {
            get => _masterSource;
            set
            {
                if (_masterSource != null)
                {
                    _masterSource.CollectionChanged -= OnMasterSourceCollectionChanged;
                }

                _masterSource = value;

                OnMasterSourceChange();

                if (_masterSource != null)
                {
                    _masterSource.CollectionChanged += OnMasterSourceCollectionChanged;
                }

                UpdateControl();
            }
        }

        /// <summary>
        /// The getter always returns Range&lt;long&gt;.Default. A range with To equal to 0 resets
        /// the ruler; any other range sets its bounds. After either, width and horizontal offset
        /// are taken back from the ruler.
        /// </summary>
        public Range<long> Ruler
        {
            get => Range<long>.Default;

            set
            {
                if (value.To == 0)
                {
                    _ruler.ToDefault();
                }
                else
                {
                    _ruler.UpdateFromTo(value.From, value.To);
                }

                _timelineGrid.RecalculateDrawingItems();
                _playback.RecalculateDrawingItems();

                RefreshFullWidth();
                RefreshScrollHorizontalPosition();
            }
        }

        public double RulerHeight => _ruler.Height;

        /// <summary>
        /// The drag-over handler is attached only while the timeline is visible.
        /// </summary>
        public void TimelineVisibleChanged(bool isVisible)
        {
            if (isVisible)
            {
                DragDrop.AddDragOverHandler(this, OnDragOver);
            }
            else
            {
                DragDrop.RemoveDragOverHandler(this, OnDragOver);
            }
        }

        /// <summary>
        /// Draw order sets stacking: the grid covers the ruler and the playback marker covers both.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            _ruler.Render(dc);
            _timelineGrid.Render(dc, _isPlay);
            _playback.Render(dc);
        }

        /// <summary>
        /// Only invalidates, so OnRender runs on the next layout pass, not here.
        /// </summary>
        private void UpdateControl()
        {
            base.InvalidateVisual();
        }

        /// <summary>
        /// Writes the field rather than the property, so the ruler is not sent back the offset it
        /// just produced; it still notifies bindings.
        /// </summary>
        private void RefreshScrollHorizontalPosition()
        {
            var fromPos = _ruler.GetFromPosition();

            if (Math.Abs(_horizontalPosition - fromPos) > 0.01)
            {
                _horizontalPosition = fromPos;
                NotifyPropertyChanged(nameof(HorizontalPosition));
            }
        }

        /// <summary>
        /// Goes through the FullWidth setter, which raises the notification and redraws.
        /// </summary>
        private void RefreshFullWidth()
        {
            var maxPosition = _ruler.GetMaxPosition();

            if (Math.Abs(_fullWidth - maxPosition) > 0.01)
            {
                FullWidth = maxPosition;
            }
        }

        /// <summary>
        /// Total height is the ruler height plus the grid height.
        /// </summary>
        private void RefreshFullHeight()
        {
            double size = _ruler.Height + _timelineGrid.Height;

            if (Math.Abs(_fullHeight - size) > 0.01)
            {
                FullHeight = size;
            }
        }

        private void OnHorizontalPositionChanged()
        {
            _ruler.Update(_horizontalPosition);
            _timelineGrid.RecalculateDrawingItems();
            _playback.RecalculateDrawingItems();
        }

        /// <summary>
        /// Passes the size to the ruler, grid and playback but does not redraw.
        /// </summary>
        public void TimelineSizeChanged(Size newSize)
        {
            _actualSize = newSize;

            _ruler.UpdateActualSize(newSize);
            _timelineGrid.UpdateActualSize(newSize);
            _playback.UpdateActualSize(newSize);
        }

        /// <summary>
        /// Nothing is recalculated when the ruler reports that it could not scale, for example at a
        /// zoom limit it enforces.
        /// </summary>
        public void ScaleRuler()
        {
            if (_ruler.TryScale(_wheelStep, _mousePosition))
            {
                RefreshFullWidth();
                RefreshScrollHorizontalPosition();
                _playback.RecalculateDrawingItems();
                _timelineGrid.RecalculateDrawingItems();
            }
        }

        /// <summary>
        /// Starts from the current elapsed time; next picks the direction. With no item in that
        /// direction, nothing happens.
        /// </summary>
        public void PlaybackToItem(bool next)
        {
            var item = _timelineGrid.GetNextItem(_playback.ElapsedTicks, next);
            if (item != null)
            {
                SetPlayback(item.Start);
            }
        }

        public void PlaybackToStart()
        {
            var start = _timelineGrid.GetStartOfMasters();
            SetPlayback(start);
        }

        public void PlaybackToFinish()
        {
            long finish = _timelineGrid.GetFinishOfMasters();
            SetPlayback(finish);
        }

        /// <summary>
        /// Playback is stopped first. The view is refreshed only if the ruler reports a change, but
        /// the rewind command is executed with the requested time in every case.
        /// </summary>
        private void SetPlayback(long time)
        {
            StopCommand?.Execute(this);

            if (_ruler.TryRewind(time, _playback.ElapsedTicks))
            {
                RefreshScrollHorizontalPosition();
                _timelineGrid.RecalculateDrawingItems();
            }

            RewindCommand?.Execute(time);
        }

        /// <summary>
        /// After the marker jumps to the pointer's X, the resulting elapsed time is sent through
        /// the rewind command.
        /// </summary>
        public void SetMarkerToMousePosition()
        {
            _playback.SetMarkerToMousePosition(_mousePosition.X);
            RewindCommand?.Execute(_playback.ElapsedTicks);
        }

        public void StartMovingPlaybackMarker()
        {
            _playback.StartMovingMarker();
        }

        public void StopMovingPlaybackMarker()
        {
            _playback.StopMovingMarker();
        }

        /// <summary>
        /// The rewind command runs only when the playback accepts the move.
        /// </summary>
        public void MovePlaybackMarker()
        {
            if (_playback.TryMoveMarker(_mousePosition.X))
            {
                RewindCommand?.Execute(_playback.ElapsedTicks);
            }
        }

        private void OnMasterSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnMasterSourceChange();
        }

        /// <summary>
        /// Rebuilds the rows from the source, resets vertical scroll and elapsed time, and shares
        /// the same masters list with both managers. For example, two masters that both have
        /// children enable Play but not Forward or Backward, which need exactly one master. Elapsed
        /// time is written directly on the playback, without the ElapsedTicks redraw.
        /// </summary>
        private void OnMasterSourceChange()
        {
            VerticalPosition = 0;

            var masters = _timelineGrid.UpdateMasters(_masterSource);
            _moveManager.UpdateMasters(masters);
            _dragAndDropManager.UpdateMasters(masters);

            _playback.UpdateRowCount(masters.Count);



            if (masters.Any())
            {
                PlayBtnEnable = masters.Any(a => a.HasChildren);
                ForwardBtnEnable = BackwardBtnEnable = PlayBtnEnable && masters.Count == 1;
            }
            else
            {
                ForwardBtnEnable = BackwardBtnEnable = PlayBtnEnable = false;
            }


            _playback.ElapsedTicks = 0;



            RefreshFullHeight();
        }

        /// <summary>
        /// Uses the stored step, so the ruler shifts by the pointer's last horizontal movement.
        /// </summary>
        public void MoveRuler()
        {
            _ruler.Move(_stepX);
            RefreshScrollHorizontalPosition();
            _timelineGrid.RecalculateDrawingItems();
            _playback.RecalculateDrawingItems();
        }

        /// <summary>
        /// Auto-scrolls by 10 pixels while dragging near an edge. The checks run in order top,
        /// bottom, left, right, and at most one direction moves per event. For example, a pointer 5
        /// pixels below the ruler with vertical offset 20 sets the offset to 10.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            _mousePosition = e.GetPosition(this);

            const float offset = 10;

            if (_mousePosition.Y > _ruler.Height && _mousePosition.Y < _ruler.Height + offset && _verticalPosition > 0)
            {
                VerticalPosition = _verticalPosition - offset;
            }
            else if (_mousePosition.Y > ActualHeight - offset && _verticalPosition + ActualHeight < FullHeight - offset)
            {
                VerticalPosition = _verticalPosition + offset;
            }
            else if (_mousePosition.X < offset && _horizontalPosition > 0)
            {
                HorizontalPosition = _horizontalPosition - offset;
            }
            else if (_mousePosition.X > ActualWidth - offset && _horizontalPosition + ActualWidth < FullWidth - offset)
            {
                HorizontalPosition = _horizontalPosition + offset;
            }
        }

        /// <summary>
        /// Dragging starts only when the grid finds a selected path at the pointer's row and time.
        /// </summary>
        public void StartPathDragging()
        {
            var selectedRow = SelectedRowFromY(_mousePosition.Y);
            var time = _ruler.GetTimeFromX(_mousePosition.X);
            var selectedPath = _timelineGrid.GetSelectedPath(selectedRow, time);

            if (selectedPath != null)
            {
                _dragAndDropManager.StartDragging(selectedRow, time, selectedPath);
            }
        }

        public void StopPathDragging()
        {
            var selectedRow = SelectedRowFromY(_mousePosition.Y);
            var time = _ruler.GetTimeFromX(_mousePosition.X);
            _dragAndDropManager.StopDragging(selectedRow, time);
        }

        public void CancelPathDragging()
        {
            _dragAndDropManager.CancelDragging();
        }

        public void PathDrag()
        {
            var selectedRow = SelectedRowFromY(_mousePosition.Y);
            var time = _ruler.GetTimeFromX(_mousePosition.X);
            _dragAndDropManager.DragPath(selectedRow, time);
        }

        /// <summary>
        /// A Copy drop effect is passed to the grid as the copy flag.
        /// </summary>
        public void OnDropObject(Point p, object obj, DragDropEffects dropEffect)
        {
            var selectedRow = SelectedRowFromY(p.Y);
            var ctrl = dropEffect == DragDropEffects.Copy;
            _timelineGrid.OnDropObject(p, obj, ctrl, selectedRow);
        }

        /// <summary>
        /// Returns false when no path is under the pointer, without calling the move manager.
        /// </summary>
        public bool TryStartPathMoving(bool isPushOtherItems)
        {
            var selectedRow = SelectedRowFromY(_mousePosition.Y);
            var time = _ruler.GetTimeFromX(_mousePosition.X);
            var path = _timelineGrid.GetSelectedPath(selectedRow, time);
            return path != null && _moveManager.TryStartMoving(time, selectedRow, path, isPushOtherItems);
        }

        public void StopBorderMoving(bool isCancel)
        {
            _moveManager.StopMovingBorder(isCancel);
        }

        public void MoveBorder()
        {
            var time = _ruler.GetTimeFromX(_mousePosition.X);
            _moveManager.MoveBorder(time);
        }

        /// <summary>
        /// The playback marker takes priority. Otherwise any point within the canvas size returns
        /// the grid, and points outside return null.
        /// </summary>
        public object HitTest()
        {
            if (_playback.IsMouseMove(_mousePosition))
                return _playback;

            if (_mousePosition.InRect(new Rect(new Point(), _actualSize)))
                return _timelineGrid;

            return null;
        }

        /// <summary>
        /// Returns -1 over the ruler. Otherwise it adds the vertical scroll offset, subtracts the
        /// ruler height, divides by the line height and truncates. For example, with ruler height
        /// 30, line height 20, offset 40 and y 75, the row is (75 + 40 - 30) / 20 = 4.25, which
        /// gives row 4.
        /// </summary>
        private int SelectedRowFromY(double y)
        {
            if (y < _ruler.Height)
                return -1;

            y += VerticalPosition;
            return (int)((y - _ruler.Height) / TimelineItemControl.LineHeight);
        }

        public bool AnySelectedPath()
        {
            return _timelineGrid.AnySelectedPath();
        }

        public void SelectTimelineItem()
        {
            var selectedRow = SelectedRowFromY(_mousePosition.Y);
            var time = _ruler.GetTimeFromX(_mousePosition.X);
            _timelineGrid.SelectTimelineItem(selectedRow, time);
        }

        /// <summary>
        /// Escape sends the same event as a right-button press.
        /// </summary>
        public void EscapeClick()
        {
            _stateMachine.ProcessEvent(StateMachine.Events.MouseRightDown);
        }

        public void MouseLeftDoubleClickDown(Point point)
        {
            _mousePosition = point;
            _stateMachine.ProcessEvent(StateMachine.Events.MouseDoubleClick);
        }

        public void MyMouseRightDown()
        {
            _stateMachine.ProcessEvent(StateMachine.Events.MouseRightDown);
        }

        /// <summary>
        /// Moves smaller than one pixel on both axes are dropped without storing the point, so
        /// small moves build up against the last accepted position. For example, x goes from 100 to
        /// 100.5 (ignored), then to 101.2, which is accepted with a step of -1.2.
        /// </summary>
        public void MyMouseMove(Point p)
        {
            var stepX = _mousePosition.X - p.X;
            var stepY = _mousePosition.Y - p.Y;
            
            if (Math.Abs(stepX) < 0.9999 && Math.Abs(stepY) < 0.9999)
            {
                return;
            }
            
            _stepX = stepX;
            _mousePosition = p;
            
            var selectedRow = SelectedRowFromY(_mousePosition.Y);
            var time = _ruler.GetTimeFromX(_mousePosition.X);
            // The grid gets the hovered row and time before the state machine reacts to the move.
            _timelineGrid.UpdateSelectedTimeAndRow(selectedRow, time);
            _stateMachine.ProcessEvent(StateMachine.Events.MouseMove);
            
            UpdateControl();
            TooltipUpdate();
        }

        public void MyMouseWheel(int step)
        {
            // The step is stored before the event so ScaleRuler can read it.
            _wheelStep = step;
            _stateMachine.ProcessEvent(StateMachine.Events.MouseWheel);
        }

        public void MyMouseLeftDown(Point p)
        {
            _mousePosition = p;
            _stateMachine.ProcessEvent(StateMachine.Events.MouseLeftDown);
        }

        public void MyMouseLeftUp(Point p)
        {
            _mousePosition = p;
            _stateMachine.ProcessEvent(StateMachine.Events.MouseLeftUp);
        }

        /// <summary>
        /// Passes the stored pointer position to the playback.
        /// </summary>
        public void SendMouseMoveEventToChildren()
        {
            _playback.MouseMove(_mousePosition);
        }

        /// <summary>
        /// Scales through the same path as the wheel, around the last stored pointer position.
        /// </summary>
        public void ScaleRulerButtonClick(int step)
        {
            _wheelStep = step;
            ScaleRuler();
        }

        /// <summary>
        /// Unsubscribes the grid from its events.
        /// </summary>
        public void Dispose()
        {
            _timelineGrid.UnsubscribeFromEvents();
        }
    }
}
