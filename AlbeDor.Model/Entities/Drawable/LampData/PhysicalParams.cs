/*
 * Physical description of a lamp: shape, weight, and length, width and height.
 */
using AlbeDor.CommonEntities.Enums.LampData;

namespace AlbeDor.Model.Entities.Drawable.LampData
{
    public struct PhysicalParams
    {
        public LampShape LampShape;

        public float Weight;

        public float Length;

        public float Width;

        public float Height;
    }
}
