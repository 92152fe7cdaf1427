/*
 * Pairs a picked item instance with a distance so that a list of hits sorts by ascending distance;
 * comparing against a null hit throws instead of ordering it.
 */
using System;

namespace AlbeDor.Engine3D.SpatialIndex
{
    public class HitInfo : IComparable<HitInfo>
    {
        public PickableItemInstance ItemInstance { get; }
        public float Dist { get; }

        public HitInfo(PickableItemInstance itemInstance, float dist)
        {
            ItemInstance = itemInstance;
            Dist = dist;
        }

        public int CompareTo(HitInfo other)
        {
            if (other is null) throw new ArgumentNullException(nameof(other));
            return Dist.CompareTo(other.Dist);
        }
    }
}
