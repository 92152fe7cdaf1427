using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL.Selection;

/// <summary>
/// How a box is drawn: its transform (the scale is the box size), style, colour, the face that
/// carries a grid and that grid's cell counts.
/// </summary>
public class VisualBoxArgs : VisualComponentArgs
{
    public VisualBoxArgs(Transforms transform, VisualBoxType boxType, Vector4 color, FaceTypes face, int gridWidth, int gridHeight)
    {
        Transform = transform;
        BoxType = boxType;
        Color = color;
        Face = face;
        GridWidth = gridWidth;
        GridHeight = gridHeight;
    }

    public Transforms Transform { get; }
    public VisualBoxType BoxType { get; }
    public Vector4 Color { get; }
    public FaceTypes Face { get; }
    public int GridWidth { get; }
    public int GridHeight { get; }
}

/// <summary>
/// Where the projection starts: the marker's transform and whether it points along +Z.
/// </summary>
public class ProjectionStartPointArgs : VisualComponentArgs
{
    public ProjectionStartPointArgs(Transforms transform, bool isZPositive)
    {
        Transform = transform;
        IsZPositive = isZPositive;
    }

    public Transforms Transform { get; }
    public bool IsZPositive { get; }
}

/// <summary>
/// The frame's corners in window pixels, and whether the mouse was released.
/// </summary>
public class FrameChangedEventArgs : EventArgs
{
    public FrameChangedEventArgs(Vector2 leftTop, Vector2 rightBottom, bool completed)
    {
        LeftTop = leftTop;
        RightBottom = rightBottom;
        Completed = completed;
    }

    public Vector2 LeftTop { get; }
    public Vector2 RightBottom { get; }
    public bool Completed { get; }
}

/// <summary>
/// Where the mouse is, and whether the box was dropped there.
/// </summary>
public class ContainerBoxChangedEventArgs : EventArgs
{
    public ContainerBoxChangedEventArgs(Vector2 mouseLocation, bool completed)
    {
        MouseLocation = mouseLocation;
        Completed = completed;
    }

    public Vector2 MouseLocation { get; }
    public bool Completed { get; }
}
