/*
 * A chain of points walked at constant speed by arc length.
 */
using System.Numerics;
namespace AlbeDor.Engine3D.CameraManagement.FlyingCamera.Pathes;

internal class Polyline : Figure
{
    private List<Vector3> _points = new List<Vector3>();

    public Polyline(string[] parts)
    {
        // Needs at least two complete x y z triples; otherwise the point list stays empty.
        if (parts.Length < 6 || parts.Length % 3>0)
            return;
        for (int i = 0; i < parts.Length; i+=3)
        {
            _points.Add(ParsePos(parts, i));
        }
    }

    public Polyline(List<Vector3> points)
    {
        _points.AddRange(points);
    }

    /// <summary>
    /// Finds the segment where the distance amount × total length falls, then interpolates inside
    /// it. For (0,0,0),(10,0,0),(10,0,30), amount 0.5 targets 20 of 40. It lands in the second
    /// segment at (20-10)/30 and returns (10,0,10). Amounts above 1 give the last point.
    /// </summary>
    public override Vector3 GetPoint(float amount)
    {
        if (_points.Count < 2)
            return _points.Count == 1 ? _points[0] : Vector3.Zero;
        float cur = 0;
        float len = GetSumLength();
        Vector3 p1 = _points[0];
        Vector3 p2 = _points[1];
        float am = 1;
        for (int i = 0; i < _points.Count - 1; i++)
        {
            p1 = _points[i];
            p2 = _points[i + 1];
            float prev = cur;

            cur += (p2 - p1).Length();
            if (cur / len >= amount)
            {
                am = (amount * len - prev) / (cur - prev);
                break;
            }
        }

        return Vector3.Lerp(p1, p2, am);
    }

    private float GetSumLength()
    {
        float len = 0;
        for (int i = 0; i < _points.Count-1; i++)
        {
            len += (_points[i + 1]-_points[i]).Length();
        }

        return len;
    }
}
