/*
 * Byte-sized tags that name which cluster property changed: colour, brightness, zone or
 * illumination.
 */
namespace AlbeDor.CommonEntities.Enums
{
    public enum ClusterValueChanged : byte
    {
        LightColor,
        Brightness,
        ZoneRadius,
        ShowZone,
        Illuminable
    }
}
