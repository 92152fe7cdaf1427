/*
 * An ellipse in the horizontal plane at Center.Y, parsed from x y z, X radius, Z radius and start
 * angle in degrees. Amounts 0 to 1 make one full turn from that angle, and a negative angle
 * reverses the direction. For start 0, amount 0.25 gives Center plus RadiusZ along Z.
 */
using System.Numerics;
namespace AlbeDor.Engine3D.CameraManagement.FlyingCamera.Pathes;

internal class Ellipse : Figure
{
    public Vector3 Center { get; private set; }
    public float RadiusX { get; private set; }
    public float RadiusZ { get; private set; }
    public float StartAngle { get; private set; }

    public Ellipse(string[] parts)
    {
        if (parts.Length < 6)
            return;
        Center = ParsePos(parts, 0);
        RadiusX = ParseFloat(parts[3]);
        RadiusZ = ParseFloat(parts[4]);
        StartAngle = ParseFloat(parts[5]);
    }

    public override Vector3 GetPoint(float amount)
    {
        double angle = StartAngle / 180f * System.Math.PI;
        if (StartAngle < 0)
            amount = -amount;
        double c = 2 * System.Math.PI * amount + angle;
        double x = RadiusX * System.Math.Cos(c) + Center.X;
        double z = RadiusZ * System.Math.Sin(c) + Center.Z;
        return new Vector3((float)x, Center.Y, (float)z);
    }
}
