/*
 * A gateway contract that sends DMX frames per device and frame-sync signals, and reports its
 * system type.
 */
using AlbeDor.Hardware.Data;
using AlbeDor.Hardware.Data.LCContainers;

namespace AlbeDor.Hardware.Equipment.Interfaces
{
    public interface IHardwareGateway
    {
        SystemType SystemType { get; }

        void SendFrameSync();
        void SendDmx(LCDevice device, byte[] frame);
    }
}
