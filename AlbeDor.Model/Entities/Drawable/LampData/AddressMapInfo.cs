/*
 * Carries the logical pixel count for a lamp's address map.
 */
namespace AlbeDor.Model.Entities.Drawable.LampData
{
    public class AddressMapInfo
    {
        public int LogicalPixelsCount { get; set; }
    }
}
