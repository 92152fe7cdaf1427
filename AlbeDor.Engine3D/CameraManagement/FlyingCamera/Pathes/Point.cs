/*
 * A fixed position parsed from x y z and returned for every amount; with fewer than three parts it
 * stays at the origin.
 */
using System.Numerics;
namespace AlbeDor.Engine3D.CameraManagement.FlyingCamera.Pathes;

internal sealed class Point : Figure
{
    private Vector3 _position;

    public Point(string[] parts)
    {
        if (parts.Length < 3)
            return;
        _position = ParsePos(parts, 0);
    }

    public override Vector3 GetPoint(float amount)
    {
        return _position;
    }
}
