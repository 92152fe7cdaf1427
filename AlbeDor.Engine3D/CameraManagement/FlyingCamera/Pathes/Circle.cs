/*
 * A circle in the horizontal plane at Center.Y, parsed from x y z, radius and start angle in
 * degrees. Amounts 0 to 1 make one full turn from that angle, and a negative start angle reverses
 * the direction. With fewer than five parts, every value stays zero.
 */
using System.Numerics;
namespace AlbeDor.Engine3D.CameraManagement.FlyingCamera.Pathes;

internal class Circle : Figure
{
    public Vector3 Center { get; private set; }
    public float Radius { get; private set; }
    public float StartAngle { get; private set; }

    public Circle(string[] parts)
    {
        if (parts.Length < 5)
            return;
        Center = ParsePos(parts, 0);
        Radius = ParseFloat(parts[3]);
        StartAngle = ParseFloat(parts[4]);
    }

    public override Vector3 GetPoint(float amount)
    {
        double angle = StartAngle / 180f * System.Math.PI;
        if (StartAngle < 0)
            amount = -amount;
        double c = 2 * System.Math.PI * amount+angle;
        double x = Radius * System.Math.Cos(c)+Center.X;
        double z = Radius * System.Math.Sin(c)+Center.Z;
        return new Vector3((float)x, Center.Y, (float)z);
    }
}
