/*
 * Turns two window-pixel points into a rectangle of screen-space triangles and reports it to
 * listeners. Mouse locations go into _end, Update calls Build, which maps both corners through the
 * viewport's origin and size into device coordinates, and FrameChanged carries the pixel corners
 * sorted by Min and Max. A viewport change rebuilds as well, since that mapping depends on it.
 */
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL.Selection;

/// <summary>
/// Rubber-band frame: Activate fixes the start corner, mouse moves drag the opposite corner and
/// report the frame, and releasing the button reports it as completed and ends the drag. The
/// frame is drawn as a one-pixel outline over a faint fill, in the viewport's device
/// coordinates.
/// </summary>
public class BaseVisualFrame : VisualComponent
{
    private const float Thickness = 1f;
    private const float FillAlpha = 0.15f;

    /// <summary>
    /// True from Activate until a left-button release; while false, OnInputEvent returns false and
    /// every input passes on.
    /// </summary>
    private bool _active;
    /// <summary>
    /// Start and end stay in drag order, so either may be the larger; Min and Max sort them where
    /// they are used.
    /// </summary>
    private Vector2 _start;
    private Vector2 _end;

    public BaseVisualFrame(string sceneObjectName)
    {
        SetSceneObjectName(sceneObjectName);
        // If no viewport is set yet, Build runs with an empty vertex list.
        Build();
    }

    public event FrameChangedEventHandler FrameChanged;

    public override VCLAlpha Alpha => VCLAlpha.BaseVisualFrame;

    public override IEnumerable<Entity> GetItems() => [this];

    /// <summary>
    /// Setting _end to start gives a zero-size frame until the first move; Activate raises no
    /// FrameChanged.
    /// </summary>
    public void Activate(Vector2 start)
    {
        _active = true;
        _start = start;
        _end = start;
        Update();
    }

    public override bool OnInputEvent(InputEventsArgs args)
    {
        if (!_active)
        {
            return false;
        }

        // Each move while active rebuilds, reports an unfinished frame and consumes the event.
        if (args.Type == InputEventType.MouseMove)
        {
            _end = args.Location;
            Update();
            OnFrameChanged(false);
            return true;
        }

        // A left-button release is the only event that ends the drag; other buttons, and
        // left-button presses, return false and pass on.
        if (args.Type == InputEventType.LeftButton && !args.Down)
        {
            _end = args.Location;
            _active = false;
            Update();
            OnFrameChanged(true);
            return true;
        }

        return false;
    }

    public override void Update()
    {
        Build();
        OnVisualStateChanged();
    }

    protected override void UpdateByViewportChanged()
    {
        Build();
        OnViewportChanged();
    }

    private void OnFrameChanged(bool completed)
    {
        // Min and Max give the top-left and bottom-right pixel corners whatever the drag
        // direction, e.g. start (300,200) and end (100,50) report (100,50) and (300,200).
        FrameChanged?.Invoke(this, new FrameChangedEventArgs(Vector2.Min(_start, _end), Vector2.Max(_start, _end), completed));
    }

    private void Build()
    {
        var vertices = new List<float>();
        if (Viewport != null)
        {
            var origin = Viewport.GetOrigin();
            var size = Viewport.GetSize();
            var min = ToDeviceCoordinates(Vector2.Min(_start, _end), origin, size);
            var max = ToDeviceCoordinates(Vector2.Max(_start, _end), origin, size);
            // Device Y runs up, so the pixel top is the larger Y.
            (min.Y, max.Y) = (max.Y, min.Y);
            // Device coordinates span 2 units across size pixels, so one pixel is 2/size: for an
            // 800 by 600 viewport, (0.0025, 0.00333).
            var pixel = new Vector2(2f * Thickness / size.X, 2f * Thickness / size.Y);
            var color = ColorSettings.SelectedFrameColor;
            var fill = new Vector4(color.X, color.Y, color.Z, FillAlpha);

            // Fill first, then the left, right, bottom and top strips, each one pixel wide and
            // lying inside the frame's edges.
            Quad(vertices, min, max, fill);
            Quad(vertices, min, new Vector2(min.X + pixel.X, max.Y), color);
            Quad(vertices, new Vector2(max.X - pixel.X, min.Y), max, color);
            Quad(vertices, min, new Vector2(max.X, min.Y + pixel.Y), color);
            Quad(vertices, new Vector2(min.X, max.Y - pixel.Y), max, color);
        }

        // Reached with an empty list when there is no viewport, and geometry is marked dirty after
        // every build.
        EngineDrawingData.BuildTriangleListWithDefaultShader(vertices);
        EngineDrawingData.SetGeometryDirty(true);
    }

    /// <summary>
    /// Window pixels (Y down) to the viewport's device coordinates (-1..1, Y up).
    /// </summary>
    private static Vector2 ToDeviceCoordinates(Vector2 point, Vector2 origin, Vector2 size)
    {
        // Example: origin (0,0), size (800,600), point (200,150) gives x = 400/800 - 1 = -0.5 and
        // y = 1 - 300/600 = 0.5.
        return new Vector2(2f * (point.X - origin.X) / size.X - 1f, 1f - 2f * (point.Y - origin.Y) / size.Y);
    }

    private static void Quad(List<float> vertices, Vector2 min, Vector2 max, Vector4 color)
    {
        // The two triangles split the rectangle along its min-to-max diagonal.
        BuildPrimitives.TriangleForDefaultShader2D(vertices, min, new Vector2(min.X, max.Y), max, color);
        BuildPrimitives.TriangleForDefaultShader2D(vertices, min, max, new Vector2(max.X, min.Y), color);
    }
}
