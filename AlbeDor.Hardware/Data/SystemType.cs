/*
 * Lists the system kinds a gateway reports through its SystemType property.
 */
namespace AlbeDor.Hardware.Data
{
    public enum SystemType
    {
        ArtNet,
        SAcn,
        Ilcs,
    }
}
