// Stand-in for the NModbus library (not served by any registry): a small Modbus TCP slave written
// from this project's callers and the public Modbus specification.
using NModbus.Data;

namespace NModbus
{
    public interface IModbusSlave
    {
        byte UnitId { get; }

        SlaveDataStore DataStore { get; }
    }

    internal class ModbusSlave : IModbusSlave
    {
        public ModbusSlave(byte unitId, SlaveDataStore dataStore)
        {
            UnitId = unitId;
            DataStore = dataStore;
        }

        public byte UnitId { get; }

        public SlaveDataStore DataStore { get; }
    }
}
