/*
 * Clamps, converts between degrees and radians, and compares floats against an absolute tolerance
 * of 1e-6.
 */
namespace Talneto.ControlX.Entities.Utils;

/// <summary>
/// Float helpers of the player.
/// </summary>
public static class LCMath
{
    /// <summary>
    /// Tolerance of IsZero and NearEqual.
    /// </summary>
    private const float ZeroTolerance = 1e-6f;

    public static bool IsZero(float value)
    {
        // The tolerance is absolute: from 16 upward, neighbouring floats lie further apart than
        // 1e-6, so NearEqual there means exact equality.
        return MathF.Abs(value) < ZeroTolerance;
    }

    public static bool NearEqual(float a, float b)
    {
        return IsZero(a - b);
    }

    public static float Clamped(float value, float min, float max)
    {
        return value < min ? min : value > max ? max : value;
    }

    public static float ToRadians(float degrees)
    {
        return degrees * (MathF.PI / 180f);
    }

    public static float ToDegrees(float radians)
    {
        return radians * (180f / MathF.PI);
    }
}
