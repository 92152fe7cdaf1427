/*
 * Byte-backed three-state light switch: On, Off or NotDefined (2).
 */
namespace AlbeDor.CommonEntities.Enums
{
    public enum Light : byte
    {
        On,
        Off,
        NotDefined,
    }
}
