// Stand-in for the NModbus library (not served by any registry): a small Modbus TCP slave written
// from this project's callers and the public Modbus specification.
namespace NModbus.Device
{
    public class PointEventArgs : EventArgs
    {
        public PointEventArgs(ushort startAddress, ushort numberOfPoints)
        {
            StartAddress = startAddress;
            NumberOfPoints = numberOfPoints;
        }

        public ushort StartAddress { get; }

        public ushort NumberOfPoints { get; }
    }
}
