using AlbeDor.Hardware.Data.LCContainers;

namespace AlbeDor.Hardware.Equipment
{
    /// <summary>
    /// DMX output to the hardware, gated by the licence.
    /// </summary>
    public interface IHardwareManager
    {
        event Action? LicenseChanged;

        void SetMap(LCMap lcmap, int totalFootprint);

        void SendFrame(byte[] frame);

        uint GetLicensedChannelsCount { get; }
        uint GetLicensedDmxCount { get; }
        bool LicenseKeyChanged { get; }
        bool IsDemoModeFinished { get; }
        bool IsDemoModeStarted { get; }
        void ActivateDemoMode();
    }
}
