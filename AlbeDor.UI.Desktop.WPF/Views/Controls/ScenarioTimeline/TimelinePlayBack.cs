/*
 * Draws and drives the playback position marker: a vertical line from just above the ruler's
 * bottom edge down to the last row or the control's height, capped by a small downward triangle.
 * The line and triangle are cached and rebuilt by RecalculateDrawingItems whenever the time,
 * height, scroll offset or row count actually changes. The pen turns orange during playback, hover
 * or dragging. Dragging follows StartMovingMarker, then TryMoveMarker, then StopMovingMarker.
 */
using System;
using AlbeDor.Mathematics;
using System.Windows;
using System.Windows.Media;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline;
internal class TimelinePlayBack {
    private readonly double _halfTrianglePath = 3;
    const double PertLength = 10;

    bool _isMouseOver;
    bool _markerMovingStarted;
    IRuler _ruler;
    long _elapsedTicks;
    int _rowsCount;
    double _actualHeight;
    double _scrollVertPosition;

    bool _isPlay;
    Pen _pen;
    GuidelineSet _guidelines;
    StreamGeometry _streamGeometry;
    Point _start;
    Point _finish;
    Thickness _rulerMargin;

    public TimelinePlayBack(IRuler ruler, Thickness margin) {
        _rulerMargin = margin;
        _ruler = ruler;
        _guidelines = new GuidelineSet();
        UpdatePen();
    }

    //текущее время
    public long ElapsedTicks {
        get => _elapsedTicks;
        set {
            if(_elapsedTicks != value) {
                _elapsedTicks = value;
                RecalculateDrawingItems();
            }
        }
    }

    public void SetIsPlay(bool value) {
        if(_isPlay != value) {
            _isPlay = value;
            UpdatePen();
        }
    }

    /// <summary>
    /// X must lie within 3 px either side of the marker, and Y within the 10 px band above the
    /// ruler's bottom or the 10 px band below the last row; for example, a marker at 200 px accepts
    /// X strictly between 197 and 203.
    /// </summary>
    public bool IsMouseMove(Point mousePosition) {
        double middle = _ruler.GetScreenX(_elapsedTicks);
        double x = mousePosition.X;
        double y = mousePosition.Y;
        middle += _rulerMargin.Left;

        if(x > middle - _halfTrianglePath && x < middle + _halfTrianglePath) {
            double rulerBottom = _ruler.Height - _rulerMargin.Bottom;
            double bottom = _ruler.Height + _scrollVertPosition + _rowsCount * TimelineItemControl.LineHeight;

            if((y > rulerBottom - PertLength && y < rulerBottom) || (y > bottom && y < bottom + PertLength)) {
                return true;
            }
        }

        return false;
    }

    public void UpdateActualSize(Size size) {
        if(Math.Abs(_actualHeight - size.Height) > 0) {
            _actualHeight = size.Height;
            RecalculateDrawingItems();
        }
    }

    public void UpdateScrollVerticalPosition(double value) {
        if(Math.Abs(_scrollVertPosition - value) > 0) {
            _scrollVertPosition = value;
            RecalculateDrawingItems();
        }
    }

    public void UpdateRowCount(int count) {
        if(_rowsCount != count) {
            _rowsCount = count;
            RecalculateDrawingItems();
        }
    }

    public void Render(DrawingContext dc) {
        // Nothing is drawn when the time lies outside the ruler window; the guideline set is
        // pushed so the line snaps to device pixels, and it is popped afterwards.
        if(_elapsedTicks >= _ruler.From && _elapsedTicks <= _ruler.To) {
            dc.PushGuidelineSet(_guidelines);
            dc.DrawLine(_pen, _start, _finish);
            dc.DrawGeometry(_pen.Brush, _pen, _streamGeometry);
            dc.Pop();
        }
    }

    public void MouseMove(Point p) {
        _isMouseOver = IsMouseMove(p);
        UpdatePen();
    }

    public void StartMovingMarker() {
        _markerMovingStarted = true;
        UpdatePen();
    }

    public void SetMarkerToMousePosition(double x) {
        // The X is converted to a time and clamped into From–To, so dragging past either end pins
        // the marker there.
        ElapsedTicks = _ruler.GetTimeFromX(x).Clamped(_ruler.From, _ruler.To);
    }

    public bool TryMoveMarker(double x) {
        // Returns false and moves nothing unless StartMovingMarker was called first.
        if(!_markerMovingStarted) {
            return false;
        }

        SetMarkerToMousePosition(x);
        return true;
    }

    public void StopMovingMarker() {
        _markerMovingStarted = false;
        UpdatePen();
    }

    //пересчет объектов, используемых для отрисовки
    public void RecalculateDrawingItems() {
        double bottom = _rowsCount * TimelineItemControl.LineHeight + _ruler.Height;//ниэний предел видимого рабочего окна
        _guidelines = new GuidelineSet();
        _streamGeometry = new StreamGeometry();
        // The line starts PertLength above the ruler's bottom edge and ends at the rows' bottom or
        // the actual height, whichever is smaller; when that end is not below the start, the
        // geometry and guidelines stay empty.
        _start = new Point(_rulerMargin.Left + _ruler.GetScreenX(_elapsedTicks), _ruler.Height - _rulerMargin.Bottom - PertLength);
        _finish = _start;
        _finish.Y = Math.Min(bottom, _actualHeight);

        if(_finish.Y > _start.Y) {
            _guidelines.GuidelinesX.Add(_start.X - _pen.Thickness / 2);

            using(StreamGeometryContext stream = _streamGeometry.Open()) {
                // The triangle's corners are the start point shifted 3 px left and right plus a
                // point 10 px below it, giving a 6 px wide triangle pointing down.
                stream.BeginFigure(_start with { X = _start.X - _halfTrianglePath }, true, true);
                stream.PolyLineTo(new PointCollection() {
                    _start with { X = _start.X + _halfTrianglePath },
                    _start with { Y = _start.Y + PertLength }
                }, true, true);
            }

            // Freezing makes the geometry unmodifiable, which lets WPF render it without tracking
            // changes.
            _streamGeometry.Freeze();
        }
    }

    private void UpdatePen() {
        _pen = _isPlay || _isMouseOver || _markerMovingStarted ? DrawingInstruments.OrangePen : DrawingInstruments.PlaybackSelectedMarkerPen;
    }
}
