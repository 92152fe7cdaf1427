/*
 * Camera pose kept as one value: eye position, target point, up vector and clip size.
 */
using System.Numerics;

namespace AlbeDor.Engine3D.CameraManagement;

public struct Look
{
    public Vector3 From { get; set; }
    public Vector3 To { get; set; }
    public Vector3 Up { get; set; }
    public float ClipSize { get; set; }

    public Look(Vector3 eye, Vector3 center, Vector3 up, float clipSize)
    {
        From    = eye;
        To      = center;
        Up      = up;
        ClipSize = clipSize;
    }
}
