/*
 * Holds a flight angle-speed constant, a full-or-restricted camera feature choice, and an internal
 * byte enum of six movement directions.
 */
using System.Numerics;
using static AlbeDor.Mathematics.LCMath;
using static AlbeDor.Engine3D.CameraManagement.Direct;

namespace AlbeDor.Engine3D.CameraManagement;

#nullable enable

public static class FlightSettings
{
        public const float
        DefaultTestFlightAngleSpeed = 10;
}

public enum CameraFeatures
{
        Full,
        Restricted,
}

internal enum Direct: byte
{
        Forward,
        Backward,
        Left,
        Right,
        Up,
        Down
}
