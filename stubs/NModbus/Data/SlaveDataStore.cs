// Stand-in for the NModbus library (not served by any registry): a small Modbus TCP slave written
// from this project's callers and the public Modbus specification.
namespace NModbus.Data
{
    /// <summary>
    /// The coils (read/write bits) and holding registers (read/write words) of a slave.
    /// </summary>
    public class SlaveDataStore
    {
        public DefaultPointSource<bool> CoilDiscretes { get; } = new();

        public DefaultPointSource<ushort> HoldingRegisters { get; } = new();
    }
}
