/*
 * Measures the distance between two picked 3D points and shows it as a label beside the ruler line
 * on screen. A click starts a measurement with both ends at the clicked point, mouse moves drag
 * the second end, and the next click fixes it. Update projects both ends into the current viewport
 * and clips the segment to the viewport rectangle. It then offsets the label from the segment's
 * midpoint and fills in the length and per-axis differences for the camera's view type. The
 * getters expose the clipped screen ends, the label and the viewport corners for drawing.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.GUI;
using System.Numerics;
using System.Collections.Generic;
using VCLRuler = AlbeDor.Engine3D.VCL.Base.VisualComponent;

namespace AlbeDor.Engine3D.VCL;

public class RulerVisualComponent : VCLRuler, IRulerProvider
{
    /// <summary>
    /// Idle waits for a first click; Start means the second end follows the mouse until the next
    /// click.
    /// </summary>
    private enum States { Idle, Start, End }

    private States _state;

    public override VCLAlpha Alpha => VCLAlpha.Ruler;
    private Vector3 _pointA;
    private Vector3 _pointB;
    /// <summary>
    /// Most recent clicked point, consumed by SetPoint.
    /// </summary>
    private Vector3 _lastPoint;

    private Vector2 _screenPointA;
    private Vector2 _screenPointB;

    private readonly Label _label;

    private readonly List<Entity> _items = [];

    public RulerVisualComponent()
        : base()
    {
        _label = new Label();
        _state = States.Idle;
    }

    public IEnumerable<Label> GetLabels()
    {
        return new List<Label>() { _label };
    }

    public void OnMouseClick(Vector3 point)
    {
        _lastPoint = point;
        SetPoint();
    }

    /// <summary>
    /// Moves are ignored while hidden or when no measurement is in progress, so a finished ruler
    /// keeps its second end.
    /// </summary>
    public void OnMouseMove(Vector3 point)
    {
        if (!Visible || _state != States.Start)
            return;

        _pointB = point;
        Update();
    }

    /// <summary>
    /// Resets the screen ends and the label text but keeps the world points; the next click starts
    /// over from Idle.
    /// </summary>
    public void Clear()
    {
        _state = States.Idle;
        _screenPointA = Vector2.Zero;
        _screenPointB = Vector2.Zero;
        _label.SetText(string.Empty);
    }

    private void SetPoint()
    {
        switch (_state)
        {
            // First click: both ends coincide, giving a zero-length ruler until the mouse moves.
            case States.Idle:
                _pointA = _lastPoint;
                _pointB = _lastPoint;
                _state = States.Start;
                break;
            // Second click fixes the end and returns to Idle, so a third click starts a new
            // measurement.
            case States.Start:
                _pointB = _lastPoint;
                _state = States.Idle;
                break;
        }

        Update();
    }

    readonly struct Line
    {
        public readonly Vector2 Start, End;
        public Line(float x1, float y1, float x2, float y2)
        {
            Start = new Vector2(x1, y1);
            End = new Vector2(x2, y2);
        }
    }

    Vector2 _viewportTopLeft;
    Vector2 _viewportBottomRight;

    /// <summary>
    /// A finished ruler refreshes only when the viewport reports an update, while one in progress
    /// refreshes on every viewport change.
    /// </summary>
    protected override void UpdateByViewportChanged()
    {
        if (Visible && (Viewport.Updated || _state != States.Idle))
            Update();
    }

    public override void Update()
    {
        // A viewport that is not current is skipped, leaving the label and the cached screen
        // points as they were.
        if (!Viewport.IsCurrent())
            return;

        _viewportTopLeft = Viewport.GetOrigin();
        _viewportBottomRight = _viewportTopLeft + Viewport.GetSize();

        Vector2 labelOrigin = GetLabelOrigin();
        // When the label anchor falls outside the viewport, listeners are still notified, but the
        // label keeps its previous text and position.
        if (labelOrigin.X < _viewportTopLeft.X || labelOrigin.X > _viewportBottomRight.X ||
            labelOrigin.Y < _viewportTopLeft.Y || labelOrigin.Y > _viewportBottomRight.Y)
        {
            OnVisualStateChanged();
            return;
        }
        string text = GetLabelText();
        Vector2 size = new Vector2(100, 100);
        _label.Update(labelOrigin, size, text);

        OnVisualStateChanged();
    }

    /// <summary>
    /// Projects both ends with the view-projection matrix and divides by W to get normalised device
    /// coordinates in -1..1. It maps them onto the viewport rectangle and clips the segment to it.
    /// The ends are then ordered so A is the lower one on screen, and the label is placed 5 pixels
    /// from the midpoint along the perpendicular. Example: ends (100, 200) and (100, 100) give
    /// direction (0, -1), perpendicular (1, 0) and origin (105, 150).
    /// </summary>
    private Vector2 GetLabelOrigin()
    {
        var viewMatrix = Viewport.GetViewProj();

        // Convert the 3D coordinates to homogeneous coordinates
        Vector4 firstHomogeneousCoordinate = new(_pointA, 1.0f);
        Vector4 secondHomogeneousCoordinate = new(_pointB, 1.0f);

        // Apply the view-projection transformation
        firstHomogeneousCoordinate = Vector4.Transform(firstHomogeneousCoordinate, viewMatrix);
        secondHomogeneousCoordinate = Vector4.Transform(secondHomogeneousCoordinate, viewMatrix);

        firstHomogeneousCoordinate /= firstHomogeneousCoordinate.W;
        secondHomogeneousCoordinate /= secondHomogeneousCoordinate.W;

        // Convert the coordinates from clip space to screen space
        float screenXA = _viewportTopLeft.X + 0.5f * (1.0f + firstHomogeneousCoordinate.X) * (_viewportBottomRight.X - _viewportTopLeft.X);
        float screenXB = _viewportTopLeft.X + 0.5f * (1.0f + secondHomogeneousCoordinate.X) * (_viewportBottomRight.X - _viewportTopLeft.X);

        // Because Y-axis of window is inverted, we need to negate the Y-coordinate
        float screenYA = _viewportTopLeft.Y + 0.5f * (1.0f - firstHomogeneousCoordinate.Y) * (_viewportBottomRight.Y - _viewportTopLeft.Y);
        float screenYB = _viewportTopLeft.Y + 0.5f * (1.0f - secondHomogeneousCoordinate.Y) * (_viewportBottomRight.Y - _viewportTopLeft.Y);

        // The cached screen ends are the clipped ones, so the drawn ruler stays inside the
        // viewport.
        Line line = ClipLine(screenXA, screenYA, screenXB, screenYB, _viewportTopLeft.X, _viewportTopLeft.Y, _viewportBottomRight.X, _viewportBottomRight.Y);
        _screenPointA = line.Start;
        _screenPointB = line.End;

        if (_screenPointB.Y > _screenPointA.Y)
        {
            (_screenPointB, _screenPointA) = (_screenPointA, _screenPointB);
        }

        // Equal ends give a zero vector that has no direction, so the label sits on the point
        // itself.
        if (_screenPointB == _screenPointA)
            return _screenPointA;
        Vector2 V = Vector2.Normalize(_screenPointB - _screenPointA);
        Vector2 VRight = Vector2.Normalize(new(-V.Y, V.X));

        return 0.5f * (_screenPointA + _screenPointB) + 5f * VRight;
    }

    private static int OutCode(float x, float y, float X1, float Y1, float X2, float Y2)
    {
        int code = 0;                          // initialised as being inside of clip window
        
        // to the left of clip window
        if (x < X1)
            code |= 1;
        // above the clip window
        if (y < Y1)
            code |= 2;
        // to the right of clip window
        if (x > X2)
            code |= 4;
        // below the clip window
        if (y > Y2)
            code |= 8;
        return code;
    }

    /// <summary>
    /// Cohen–Sutherland clipping. A segment with both ends inside is kept, and one with both ends
    /// past the same side is returned unchanged. Otherwise each pass moves the outside end onto one
    /// crossed edge until one of those cases holds. A vertical segment can never take the left or
    /// right branch, and a horizontal one never takes top or bottom, so the divisions there have
    /// nonzero denominators.
    /// </summary>
    private static Line ClipLine(float x1, float y1, float x2, float y2, float X1, float Y1, float X2, float Y2)
    {
        int oc1 = OutCode(x1, y1, X1, Y1, X2, Y2);
        int oc2 = OutCode(x2, y2, X1, Y1, X2, Y2);

        while (true)
        {
            if ((oc1 | oc2) == 0)
            {
                break;
            }
            else if ((oc1 & oc2) != 0)
            {
                break;
            }
            else
            {
                // failed both tests, so calculate the line segment to clip

                //Swap points if p1 is inside the rectangle
                if (oc1 == 0)
                {
                    (x2, x1) = (x1, x2);
                    (y2, y1) = (y1, y2);
                    (oc2, oc1) = (oc1, oc2);
                }
                // Line segment must now be crossing the left edge
                if ((oc1 & 1) != 0)
                {
                    // After the swap oc1 is nonzero, so the first end is the one moved. Example:
                    // left edge X1 = 0 and segment (-10, 0) to (10, 20): y1 becomes 0 + 20 * 10 /
                    // 20 = 10 and x1 becomes 0.
                    y1 += (y2 - y1) * (X1 - x1) / (x2 - x1);
                    x1 = X1;
                }
                // Line segment must now be crossing the top edge
                else if ((oc1 & 2) != 0)
                {
                    x1 += (x2 - x1) * (Y1 - y1) / (y2 - y1);
                    y1 = Y1;
                }
                // Line segment must now be crossing the right edge
                else if ((oc1 & 4) != 0)
                {
                    y1 += (y2 - y1) * (X2 - x1) / (x2 - x1);
                    x1 = X2;
                }
                // Line segment must now be crossing the bottom edge
                else if ((oc1 & 8) != 0)
                {
                    x1 += (x2 - x1) * (Y2 - y1) / (y2 - y1);
                    y1 = Y2;
                }
                // Both codes are recomputed, because the first end moved and may have swapped
                // places with the second.
                oc1 = OutCode(x1, y1, X1, Y1, X2, Y2);
                oc2 = OutCode(x2, y2, X1, Y1, X2, Y2);
            }
        }
        return new Line(x1, y1, x2, y2);
    }

    /// <summary>
    /// Picks the plane of the view: Top/Bottom drop Y, Left/Right drop Z and Front/Back drop X, so
    /// L is the length projected on that plane. Free and any other view use the full 3D distance.
    /// Example for a top view: A (0, 5, 0) and B (3, 1, 4) give L = 5.000m, dx = 3.000m and dz =
    /// 4.000m.
    /// </summary>
    private string GetLabelText()
    {
        switch (Viewport.GetViewType())
        {
            case CameraViewType.Top:
            case CameraViewType.Bottom:
                {
                    Vector3 v1 = _pointA;
                    v1.Y = 0;
                    Vector3 v2 = _pointB;
                    v2.Y = 0;

                    Vector3 v = v1 - v2;
                    float l = v.Length();
                    float dX = MathF.Abs(v1.X - v2.X);
                    float dZ = MathF.Abs(v1.Z - v2.Z);

                    return $"L = {l:0.000}m \n" +
                                                                        $"dx = {dX:0.000}m\n" +
                                                                        $"dz = {dZ:0.000}m";
                }
            case CameraViewType.Left:
            case CameraViewType.Right:
                {
                    Vector3 v1 = _pointA;
                    v1.Z = 0;
                    Vector3 v2 = _pointB;
                    v2.Z = 0;

                    Vector3 v = v1 - v2;
                    float l = v.Length();
                    float dX = MathF.Abs(v1.X - v2.X);
                    float dY = MathF.Abs(v1.Y - v2.Y);

                    return $"L = {l:0.000}m \n" +
                                                                        $"dx = {dX:0.000}m\n" +
                                                                        $"dy = {dY:0.000}m";
                }
            case CameraViewType.Back:
            case CameraViewType.Front:
                {
                    Vector3 v1 = _pointA;
                    v1.X = 0;
                    Vector3 v2 = _pointB;
                    v2.X = 0;

                    Vector3 v = v1 - v2;
                    float l = v.Length();
                    float dY = MathF.Abs(v1.Y - v2.Y);
                    float dZ = MathF.Abs(v1.Z - v2.Z);

                    return $"L = {l:0.000}m \n" +
                                                                        $"dy = {dY:0.000}m\n" +
                                                                        $"dz = {dZ:0.000}m";
                }
            case CameraViewType.Free:
            default:
                {
                    Vector3 v = _pointA - _pointB;
                    float l = v.Length();
                    float dX = MathF.Abs(_pointA.X - _pointB.X);
                    float dY = MathF.Abs(_pointA.Y - _pointB.Y);
                    float dZ = MathF.Abs(_pointA.Z - _pointB.Z);

                    return $"L = {l:0.000}m \n" +
                                           $"dx = {dX:0.000}m\ndy = {dY:0.000}m\ndz = {dZ:0.000}m";
                }
        }
    }

    /// <summary>
    /// These are the clipped, ordered ends from the last GetLabelOrigin run.
    /// </summary>
    public Vector2 GetRulerStart() => _screenPointA;

    public Vector2 GetRulerEnd() => _screenPointB;

    public Label GetLabel() => _label;

    public override IEnumerable<Entity> GetItems()
    {
        return _items;
    }

    public Vector2 GetViewportTopLeft() => _viewportTopLeft;
    public Vector2 GetViewportBottomRight() => _viewportBottomRight;
}
