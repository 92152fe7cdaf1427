/*
 * Declares the gizmo-changed delegate and a byte enum of gizmo parts: none, single axes, axis
 * pairs, then six box faces. The face members list in AxisAlignedBoxPlane order, so each is that
 * face's value plus 7.
 */
using AlbeDor.CommonEntities.Input;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Core;

namespace AlbeDor.Engine3D.VCL.GizmoController;

#nullable enable

#region Delegates for events

public delegate void GizmoChangedEventHandler(object sender, GizmoChangedEventArgs args);

#endregion

#region Types

public enum GizmoComponentEnum : byte
{
        None, //0
        X, //1
        Y, //2
        Z, //3
        XY, //4
        YZ, //5
        XZ, //6

        XNear = 7, //7
        XFar, //8
        YNear, //9
        YFar, //10
        ZNear, //11
        ZFar //12
}

#endregion
