/*
 * Event arguments for a render request, pairing what changed with which viewports it concerns,
 * offered as a fixed set of shared static instances.
 */
using System;

namespace AlbeDor.Engine3D.Renderer.Interfaces
{
    public class RenderRequestArgs  : EventArgs
    {
        public RenderRequestType Type { get; }

        public RenderViewportKind ViewportKind { get; }

        /// <summary>
        /// The constructor is private, so the static fields below are the only instances; callers
        /// compare against them or pass them on.
        /// </summary>
        private RenderRequestArgs(RenderRequestType type, RenderViewportKind kind)
        {
            Type = type;
            ViewportKind = kind;
        }

        /// <summary>
        /// Equality is by value on both properties, so two instances with the same Type and
        /// ViewportKind compare equal. Null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is RenderRequestArgs args)
            {
                return Equals(args);
            }

            return false;
        }

        private bool Equals(RenderRequestArgs other)
        {
            return Type == other.Type && ViewportKind == other.ViewportKind;
        }

        public override int GetHashCode()
        {
            // Both enums are cut to a byte, the type is multiplied by 397 and XORed with the kind;
            // a type of 2 and a kind of 1 give 794 ^ 1 = 795. Values above 255 wrap, which can
            // only cause collisions, not different hashes for equal objects.
            return ((byte)Type * 397) ^ (byte)ViewportKind;
        }

        public static readonly RenderRequestArgs Zero = new RenderRequestArgs(RenderRequestType.ZeroRequest, RenderViewportKind.All);
        public static readonly RenderRequestArgs PaintAll = new RenderRequestArgs(RenderRequestType.Paint, RenderViewportKind.All);
        public static readonly RenderRequestArgs ResizeAll = new RenderRequestArgs(RenderRequestType.Resize, RenderViewportKind.All);

        public static readonly RenderRequestArgs GeometryChangedAll = new RenderRequestArgs(RenderRequestType.GeometryChanged, RenderViewportKind.All);
        public static readonly RenderRequestArgs MaterialChangedAll = new RenderRequestArgs(RenderRequestType.MaterialChanged, RenderViewportKind.All);
        public static readonly RenderRequestArgs SelectionChangedAll = new RenderRequestArgs(RenderRequestType.SelectionChanged, RenderViewportKind.All);

        /// <summary>
        /// The only request aimed at the current viewport; every other preset targets all
        /// viewports.
        /// </summary>
        public static readonly RenderRequestArgs CameraChangedCurrent = new RenderRequestArgs(RenderRequestType.CameraChanged, RenderViewportKind.Current);

        public static readonly RenderRequestArgs LightChangedAll = new RenderRequestArgs(RenderRequestType.LightChanged, RenderViewportKind.All);

        public static readonly RenderRequestArgs LampColorsChangedAll = new RenderRequestArgs(RenderRequestType.LampsColorsChanged, RenderViewportKind.All);
        public static readonly RenderRequestArgs LampColorIdsChangedAll = new RenderRequestArgs(RenderRequestType.LampsColorIdsChanged, RenderViewportKind.All);
        
        public static readonly RenderRequestArgs ViewportChangedAll = new RenderRequestArgs(RenderRequestType.ViewportChanged, RenderViewportKind.All);

        public static readonly RenderRequestArgs ModeChangedAll = new RenderRequestArgs(RenderRequestType.ModeChanged, RenderViewportKind.All);

        public static readonly RenderRequestArgs RefreshRedrawAll = new RenderRequestArgs(RenderRequestType.RefreshRedraw, RenderViewportKind.All);

        public static readonly RenderRequestArgs VclChangedAll = new RenderRequestArgs(RenderRequestType.VclChanged, RenderViewportKind.All);
        public static readonly RenderRequestArgs EnvironmentLightChangedAll = new RenderRequestArgs(RenderRequestType.EnvironmentLightChanged, RenderViewportKind.All);

        public static readonly RenderRequestArgs ScreenCaptureAll = new RenderRequestArgs(RenderRequestType.ScreenCapture, RenderViewportKind.All);
        public static readonly RenderRequestArgs VisibilityChanged = new RenderRequestArgs(RenderRequestType.VisibilityChanged, RenderViewportKind.All);
    }
}
