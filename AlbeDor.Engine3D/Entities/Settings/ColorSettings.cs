/*
 * Holds fixed RGBA colours for axes, grids, zones, frames and routes, and re-exports the default
 * material values taken from LCMaterial. All of them are read-only statics, set once when the
 * class is first used.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Cache;

namespace AlbeDor.Engine3D.Entities.Settings;

#nullable enable

/// <summary>
/// Colours of the engine's helpers and default material, RGBA in 0..1.
/// </summary>
public static class ColorSettings
{
        public static readonly Vector4 DefaultGlobalAmbient = new(1.0f, 1.0f, 1.0f, 1.0f);
        /// <summary>
        /// Taken from LCMaterial's defaults when this class initialises.
        /// </summary>
        public static readonly Vector4 DefaultModelAmbient = LCMaterial.DefaultAmbient;
        public static readonly Vector4 DefaultModelDiffuse = LCMaterial.DefaultDiffuse;
        public static readonly Vector4 DefaultModelSpecular = LCMaterial.DefaultSpecular;
        public static readonly Vector4 DefaultKeyColor = LCMaterial.DefaultKeyColor;
        /// <summary>
        /// This can be const only because LCMaterial.DefaultShiness is itself a compile-time
        /// constant; its value is copied in when this code is compiled.
        /// </summary>
        public const float DefaultShiness = LCMaterial.DefaultShiness;

        public static readonly Vector4 X3DAxisColor = new(1.0f, 0.0f, 0.0f, 1.0f);
        public static readonly Vector4 Y3DAxisColor = new(0.0f, 1.0f, 0.0f, 1.0f);
        public static readonly Vector4 Z3DAxisColor = new(0.0f, 0.0f, 1.0f, 1.0f);
        /// <summary>
        /// Static fields initialise in textual order, so these aliases must stay below the 3D axis
        /// colours; if moved above them, they would read all-zero vectors.
        /// </summary>
        public static readonly Vector4 Horizontal2DAxisColor = X3DAxisColor;
        public static readonly Vector4 Vertical2DAxisColor = Y3DAxisColor;

        public static readonly Vector4 Primary3DGridColor = new(0.5f, 0.5f, 0.5f, 1.0f);
        public static readonly Vector4 Primary2DGridColor = new(0.45f, 0.45f, 0.45f, 1.0f);
        public static readonly Vector4 Secondary2DGridColor = new(0.3f, 0.3f, 0.3f, 1.0f);

        /// <summary>
        /// Same yellow as ZoneColor but with alpha 0.5. Under SourceAlpha/InverseSourceAlpha
        /// blending, each pixel ends up half this yellow and half what lay beneath.
        /// </summary>
        public static readonly Vector4 LightZoneColor = new(1.0f, 1.0f, 0.0f, 0.5f);
        public static readonly Vector4 ZoneColor = new(1.0f, 1.0f, 0.0f, 1.0f);

        public static readonly Vector4 SelectedFrameColor = new(1.0f, 0.5f, 0.0f, 1.0f);
        public static readonly Vector4 HighlightedFrameColor = new(0.8f, 0.8f, 0.8f, 1.0f);
        public static readonly Vector4 InactiveFrameColor = new(0.3f, 0.3f, 0.3f, 1.0f);

        public static readonly Vector4 RouteColor = new(0.0f, 0.6f, 1.0f, 1.0f);
        /// <summary>
        /// Same orange as SelectedFrameColor, but a separate field, so changing one leaves the
        /// other as it is.
        /// </summary>
        public static readonly Vector4 SelectRouteColor = new(1.0f, 0.5f, 0.0f, 1.0f);
        public static readonly Vector4 TaggedSphereNodeColor = new(1.0f, 0.0f, 0.0f, 1.0f);
}
