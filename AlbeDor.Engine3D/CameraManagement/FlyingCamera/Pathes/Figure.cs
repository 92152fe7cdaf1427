/*
 * Base for path shapes that map an amount, from 0 to 1 along the path, to a point, with helpers
 * that parse numbers using the invariant culture.
 */
using System.Numerics;
using System.Globalization;

namespace AlbeDor.Engine3D.CameraManagement.FlyingCamera.Pathes;

internal abstract class Figure
{
    public abstract Vector3 GetPoint(float amount);

    /// <summary>
    /// Reads three floats starting at startIndex as x, y and z; any component that fails to parse
    /// stays 0.
    /// </summary>
    protected Vector3 ParsePos(string[] parts, int startIndex)
    {
        Vector3 pos = Vector3.Zero;
        if (parts.Length >= 3)
        {
            if (float.TryParse(parts[startIndex], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float x))
                pos.X = x;
            if (float.TryParse(parts[startIndex + 1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float y))
                pos.Y = y;
            if (float.TryParse(parts[startIndex + 2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float z))
                pos.Z = z;
        }

        return pos;
    }

    /// <summary>
    /// Returns 0 when s does not parse as a number.
    /// </summary>
    protected float ParseFloat(string s)
    {
        if (float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float res))
            return res;
        return 0;
    }
}
