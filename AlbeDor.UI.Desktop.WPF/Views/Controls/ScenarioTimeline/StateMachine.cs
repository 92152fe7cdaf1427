/*
 * Routes mouse events on the scenario timeline canvas to canvas actions through a table indexed by
 * event and current state. A left press in Idle uses hit testing to decide whether the gesture
 * drags an item border, a whole item, the playback marker or the view. Later moves, releases,
 * leaving the canvas and right-clicks call the matching canvas method, and finishing or cancelling
 * returns the machine to Idle.
 */
using System;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline
{
    class StateMachine
    {
        /// <summary>
        /// Order must match the rows of _fsm, since the value is used as the row index.
        /// </summary>
        public enum Events
        {
            MouseLeftDown = 0, MouseLeftUp, MouseWheel, MouseMove, MouseLeave, MouseDoubleClick, MouseRightDown
        }

        /// <summary>
        /// Order must match the columns of _fsm.
        /// </summary>
        public enum States
        {
            Idle = 0, DragingPath, DragingMarker, DragingBorder, DragingScreen
        }

        private States _state; //текущее состояние
        private readonly Action[,] _fsm;
        private readonly TimelineCanvas _parent;
        
        private System.Windows.Point _mouseDown;

        public StateMachine(TimelineCanvas parent)
        {
            _parent = parent;

            // A null cell means the event is ignored in that state; e.g. a wheel turn while
            // dragging does nothing. Leaving the canvas while panning only returns to Idle,
            // without placing the marker.
            _fsm = new Action[,]
            {
                //MouseLeftDown
                {IdleMd, null, null, null, null},
                //MouseLeftUp
                {null, StopMovingPath, StopMovingMarker, StopMovingBorder, StopMoveScreen},
                //MouseWheel
                {IdleMw, null, null, null, null},
                //MouseMove
                {IdleMm, MovePath, MoveMarker, MoveBorder, MoveScreen},
                //MouseLeave
                {null, StopMovingPath, StopMovingMarker, StopMovingBorder , ToIdle},
                //MouseDoubleClick
                {IdleMdc, null, null, null, null},
                //MouseRightDown
                {null, CancelDraggingPath, null, CancelDraggingBorder , null}
            };
        }

        public void ProcessEvent(Events theEvent)
        {
            _fsm[(int)theEvent, (int)_state]?.Invoke();
        }

        public void ResetState() => ToIdle();

        private void IdleMd()
        {
            var canvas = _parent.HitTest();
            if (canvas is TimelineGrid)
            {
                if (!_parent.IsPlay && _parent.AnySelectedPath())
                {
                    // With Shift held a pushing border move is tried first; if it fails a plain
                    // border move is tried, and if both fail the selected item is dragged as a
                    // whole.
                    var isPushing = Key.LeftShift.IsHold() || Key.RightShift.IsHold();
                    if ((isPushing && _parent.TryStartPathMoving(true)) ||
                        _parent.TryStartPathMoving(false))
                    {
                        _state = States.DragingBorder;
                    }
                    else
                    {
                        _state = States.DragingPath;
                        _parent.StartPathDragging();
                    }
                }
                else
                {
                    // The press position is kept so the release can tell a click from a pan.
                    _mouseDown = Mouse.GetPosition(_parent);
                    _state = States.DragingScreen;
                }
            }
            else if (canvas is TimelinePlayBack)
            {
                _state = States.DragingMarker;
                _parent.StartMovingPlaybackMarker();
            }
        }

        private void CancelDraggingPath()
        {
            _parent.CancelPathDragging();
            ToIdle();
        }
        
        private void CancelDraggingBorder()
        {
            // Right-click while resizing makes the canvas cancel the border move.
            _parent.StopBorderMoving(isCancel:true);
            ToIdle();
        }

        private void IdleMdc()
        {
            _parent.SelectTimelineItem();
        }

        private void IdleMm()
        {
            _parent.SendMouseMoveEventToChildren();
        }

        private void IdleMw()
        {
            if (_parent.HitTest() is not TimelineGrid)
                return;
            
            // Only Ctrl plus wheel over the grid zooms the ruler; other wheel turns are ignored
            // here.
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                _parent.ScaleRuler();
            }
        }

        private void StopMoveScreen()
        {
            var sp = Mouse.GetPosition(_parent);

            // A release within 1 unit of the press on both axes counts as a click and places the
            // marker at the cursor.
            if (Math.Abs(_mouseDown.X - sp.X) < 1d && Math.Abs(_mouseDown.Y - sp.Y) < 1d)
            {
                _parent.SetMarkerToMousePosition();
            }

            ToIdle();
        }

        private void ToIdle() => _state = States.Idle;

        private void MoveScreen()
        {
            _parent.MoveRuler();
        }

        private void StopMovingMarker()
        {
            _parent.StopMovingPlaybackMarker();
            ToIdle();
        }

        private void MoveMarker()
        {
            _parent.MovePlaybackMarker();
        }

        private void MovePath()
        {
            _parent.PathDrag();
        }

        private void StopMovingPath()
        {
            _parent.StopPathDragging();
            ToIdle();
        }

        private void MoveBorder()
        {
            _parent.MoveBorder();
        }

        private void StopMovingBorder()
        {
            _parent.StopBorderMoving(false);
            ToIdle();
        }
    }
}
