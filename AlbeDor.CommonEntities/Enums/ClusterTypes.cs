/*
 * Byte-backed cluster layouts: rectangular, radial or linear; Rectangular is 0 and the default.
 */
namespace AlbeDor.CommonEntities.Enums
{
    public enum ClusterTypes : byte
    {
        Rectangular,
        Radial,
        Linear,
    }
}
