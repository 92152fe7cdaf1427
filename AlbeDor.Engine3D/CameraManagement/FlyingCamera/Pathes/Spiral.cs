/*
 * A logarithmic spiral in the horizontal plane at Center.Y. Amounts 0 to 1 sweep N turns, with
 * radius A·e^(B·angle) and the angle in radians. With B equal to 0 it is a circle of radius A
 * traced N times.
 */
using System.Numerics;
namespace AlbeDor.Engine3D.CameraManagement.FlyingCamera.Pathes;

internal class Spiral : Figure
{
    public Vector3 Center { get; private set; }
    public float A { get; private set; }
    public float B { get; private set; }
    public float N { get; private set; }

    public Spiral(string[] parts)
    {
        if (parts.Length < 6)
            return;
        Center = ParsePos(parts, 0);
        A = ParseFloat(parts[3]);
        B = ParseFloat(parts[4]);
        N = ParseFloat(parts[5]);
    }

    public override Vector3 GetPoint(float amount)
    {
        double angle = 2 * System.Math.PI * amount * N;
        double r = A * System.Math.Exp(B * angle);

        double x = r * System.Math.Cos(angle) + Center.X;
        double z = r * System.Math.Sin(angle) + Center.Z;
        return new Vector3((float)x, Center.Y, (float)z);
    }
}
