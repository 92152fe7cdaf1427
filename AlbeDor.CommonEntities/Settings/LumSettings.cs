/*
 * Shared default values for new lights: orientation, attenuation factors, cone angles, color,
 * brightness and IES texture size.
 */
using System.Numerics;

namespace AlbeDor.CommonEntities.Settings
{
    /// <summary>
    /// The default values of the lighting settings
    /// </summary>
    public static class LumSettings
    {
        /// <summary>
        /// Default light points straight down along -Y, with +Z as its up vector, which is
        /// perpendicular to that direction.
        /// </summary>
        public static Vector3 DefaultLumDirection { get; private set; } = -Vector3.UnitY;
        public static Vector3 DefaultLumUp { get; private set; } = Vector3.UnitZ;

        public const float DefaultQuadraticAttenuation = 0.17f;
        public const float DefaultLinearAttenuation = 0.18f;
        public const float DefaultConstantAttenuation = 0.19f;

        /// <summary>
        /// The outer cone angle is exactly twice the inner one (0.523 × 2 = 1.046).
        /// </summary>
        public const float DefaultLumOuterAngle = 1.046f;
        public const float DefaultLumInnerAngle = 0.523f;

        /// <summary>
        /// Opaque white, with all four components at 1.
        /// </summary>
        public static Vector4 DefaultLumColor { get; private set; } = new(1, 1, 1, 1);
        public static float DefaultLumColorId { get; private set; } = 0;

        public static float DefaultLumBrightness { get; private set; } = 0;

        public const int IESTextureXResolution = 360;
        public const int IESTextureYResolution = 180;
    }
}
