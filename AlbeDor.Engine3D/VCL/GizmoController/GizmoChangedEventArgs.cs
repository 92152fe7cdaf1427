/*
 * Carries the pose a gizmo reports on change, plus a flag for copy-paste objects. In the code
 * shown, these values are set only by the constructor.
 */
using System;
using System.Numerics;
namespace AlbeDor.Engine3D.VCL.GizmoController;

public class GizmoChangedEventArgs : EventArgs
{
    public bool IsCopyPasteObject { get; private set; }
    public Vector3 Position { get; private set; }
    public Quaternion Orientation { get; private set; }
    public Vector3 Scale { get; private set; }

    public GizmoChangedEventArgs(Vector3 position, Quaternion orientation, Vector3 scale, bool isCopyPasteObject)
    {
        Position = position;
        Orientation = orientation;
        Scale = scale;
        IsCopyPasteObject = isCopyPasteObject;
    }
}
