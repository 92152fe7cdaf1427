/*
 * Two kinds of light emission: ambient or directional.
 */
namespace AlbeDor.Model.Entities.Drawable.LampData
{
    public enum EmissionType
    {
        Ambient,
        Directional,
    }
}
