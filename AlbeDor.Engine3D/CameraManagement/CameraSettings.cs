/*
 * Holds fixed camera parameters: perspective and orthographic clip ranges, interaction scale
 * factors, magnification timing, and default looks. There is one default look for the 3D view and
 * one for each of the six axis-aligned 2D views. Each 2D default sits BirdEyeHeight units from the
 * origin on one axis, looks at the origin, and shares one clip size derived from the field of
 * view.
 */
using System;
using System.Numerics;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.CameraManagement
{
    public static class CameraSettings
    {
        // Perspective

        public const float Fov = 60.0f;
        /// <summary>
        /// Fov is in degrees, since DefaultClipSize2D converts it with ToRadians; ZNear and ZFar
        /// bound the perspective depth range.
        /// </summary>
        public const float ZNear = 0.05f;
        public const float ZFar = 100000.0f;

        // Ortho

        public const float Camera2DNear = 0.0f;
        /// <summary>
        /// The 2D far plane is twice BirdEyeHeight: seen from 2500 units out, depth reaches 2500
        /// units past the origin along the view axis.
        /// </summary>
        public const float Camera2DFar = 5000.0f;

        /// <summary>
        /// Only used as the distance for sizing DefaultClipSize2D.
        /// </summary>
        private const float Default2DCameraTop = 100.0f;

        public const float BirdEyeHeight = 2500.0f;

        public const float ScreenScaleFactorPerspective = 15.0f;
        public const float ScreenScaleFactorOrtho = 25.0f;

        public const float FrontScale = 0.1f;
        public const float StrafeScale = 0.01f;
        public const float WheelFactor = 120.0f;

        public const float DefaultRunLength = 1.0f;
        /// <summary>
        /// Flight uses this both for its timer rate (1000 / 60 ≈ 16.7 ms per tick) and as its count
        /// of positioning ticks, so positioning lasts about one second.
        /// </summary>
        public const int MagnificationUpdatesPerSecond = 60;
        public const float DistanceLimit = 0.5f;
        public const float Epsilon = 0.001f;

        /// <summary>
        /// Static readonly fields initialize in textual order, so this, DefaultClipSize2D and the
        /// other From/To/Up values must stay above the Looks that use them. Moved below, those
        /// Looks would be built from zero vectors or a zero clip size.
        /// </summary>
        public static readonly Vector3 DefaultFrom3D = new(0.0f, 10.0f, 10.0f);

        public static readonly Vector3 DefaultTo3D = Vector3.Zero;

        /// <summary>
        /// The 3D look passes 0 as clip size, while the 2D looks below pass DefaultClipSize2D.
        /// </summary>
        public static readonly Look Default3DLook = new(DefaultFrom3D, DefaultTo3D, Vector3.UnitY,
                                                                                            0.0f);

        /// <summary>
        /// Example: 100 * tan(60° / 2) = 100 * 0.577 ≈ 57.7, the half-extent a 60° view covers at
        /// distance 100.
        /// </summary>
        private static readonly float DefaultClipSize2D =
            Default2DCameraTop * (float)Math.Tan((LCMath.ToRadians(Fov) / 2.0f));

        public static readonly Vector3 DefaultFrom2DTop = new(0.0f, BirdEyeHeight, 0.0f);

        public static readonly Vector3 DefaultTo2DTop = Vector3.Zero;

        /// <summary>
        /// Top and bottom views look along the Y axis, so UnitY would be parallel to the view
        /// direction and cannot serve as up. They use -UnitZ instead, while the four side views
        /// look along X or Z and use UnitY.
        /// </summary>
        private static readonly Vector3 DefaultUp2DTop = -Vector3.UnitZ;

        public static readonly Look Default2DTopLook = new(DefaultFrom2DTop, DefaultTo2DTop, DefaultUp2DTop,
                                                                                DefaultClipSize2D);

        public static readonly Vector3 DefaultFrom2DBottom = new(0.0f, -BirdEyeHeight, 0.0f);

        public static readonly Vector3 DefaultTo2DBottom = Vector3.Zero;

        private static readonly Vector3 DefaultUp2DBottom = -Vector3.UnitZ;

        public static readonly Look Default2DBottomLook = new(DefaultFrom2DBottom, DefaultTo2DBottom,
                                                                DefaultUp2DBottom, DefaultClipSize2D);

        public static readonly Vector3 DefaultFrom2DLeft = new(-BirdEyeHeight, 0.0f, 0.0f);

        public static readonly Vector3 DefaultTo2DLeft = Vector3.Zero;

        private static readonly Vector3 DefaultUp2DLeft = Vector3.UnitY;

        public static readonly Look Default2DLeftLook = new(DefaultFrom2DLeft, DefaultTo2DLeft, DefaultUp2DLeft,
                                                                                                DefaultClipSize2D);

        public static readonly Vector3 DefaultFrom2DRight = new(BirdEyeHeight, 0.0f, 0.0f);

        public static readonly Vector3 DefaultTo2DRight = Vector3.Zero;

        private static readonly Vector3 DefaultUp2DRight = Vector3.UnitY;

        public static readonly Look Default2DRightLook = new(DefaultFrom2DRight, DefaultTo2DRight, DefaultUp2DRight,
                                                                                                DefaultClipSize2D);

        public static readonly Vector3 DefaultFrom2DFront = new(0.0f, 0.0f, BirdEyeHeight);

        public static readonly Vector3 DefaultTo2DFront = Vector3.Zero;

        private static readonly Vector3 DefaultUp2DFront = Vector3.UnitY;

        public static readonly Look Default2DFrontLook = new(DefaultFrom2DFront, DefaultTo2DFront, DefaultUp2DFront,
                                                                                                DefaultClipSize2D);

        private static readonly Vector3 DefaultFrom2DBack = new(0.0f, 0.0f, -BirdEyeHeight);

        private static readonly Vector3 DefaultTo2DBack = Vector3.Zero;

        private static readonly Vector3 DefaultUp2DBack = Vector3.UnitY;

        public static readonly Look Default2DBackLook = new(DefaultFrom2DBack, DefaultTo2DBack, DefaultUp2DBack,
                                                                                                DefaultClipSize2D);
    }
}
