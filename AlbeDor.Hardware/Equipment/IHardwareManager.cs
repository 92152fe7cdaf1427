namespace AlbeDor.Hardware.Equipment
{
    /// <summary>
    /// DMX output to the hardware, gated by the licence. The visualizer's main view model holds
    /// the manager under this type and calls nothing on it.
    /// </summary>
    public interface IHardwareManager
    {
    }
}
