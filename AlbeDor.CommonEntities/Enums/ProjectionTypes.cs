/*
 * Byte-backed projection kinds: Projection (0) and Regular (1).
 */
namespace AlbeDor.CommonEntities.Enums
{
    public enum ProjectionTypes : byte
    {
        Projection,
        Regular
    }
}
