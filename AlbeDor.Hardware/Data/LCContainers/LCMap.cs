/*
 * Keeps devices in insertion order; Add appends as given, so duplicates are allowed.
 */
namespace AlbeDor.Hardware.Data.LCContainers
{
    // AlbeDor map
    public class LCMap : Interfaces.ILCContainer
    {
        public List<LCDevice> Devices { get; } = new ();

        public void Add(LCDevice device) => Devices.Add(device);
    }
}
