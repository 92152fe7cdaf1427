/*
 * Value key naming one viewport as a layout plus an index within it. Equality compares both
 * fields, and Default is viewport 0 of the one-pane layout.
 */
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.CommonEntities
{
    public readonly struct ViewportLocation
    {
        public readonly ViewportsLayoutType LayoutType;
        public readonly int ViewportId;

        public ViewportLocation(ViewportsLayoutType layoutType, int viewportId)
        {
            LayoutType = layoutType;
            ViewportId = viewportId;
        }

        public static ViewportLocation Default()
        {
            return new ViewportLocation(ViewportsLayoutType.OnePane, 0);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return Equals((ViewportLocation)obj);
        }

        public bool Equals(ViewportLocation vpl)
        {
            return (LayoutType == vpl.LayoutType) && (ViewportId == vpl.ViewportId);
        }

        public override int GetHashCode()
        {
            // Sums the layout's byte value and the id, so different pairs can share a hash, such
            // as layout byte 1 with id 0 and layout byte 0 with id 1. Equal pairs always hash
            // alike.
            return (byte)LayoutType + ViewportId;
        }

        public static bool operator ==(ViewportLocation lhs, ViewportLocation rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(ViewportLocation lhs, ViewportLocation rhs)
        {
            return !(lhs == rhs);
        }
    }
}
