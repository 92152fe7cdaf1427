// Stand-in for the NModbus library (not served by any registry): a small Modbus TCP slave written
// from this project's callers and the public Modbus specification.
using System.Net.Sockets;
using NModbus.Data;

namespace NModbus
{
    public class ModbusFactory
    {
        public IModbusSlave CreateSlave(byte unitId, SlaveDataStore dataStore)
        {
            return new ModbusSlave(unitId, dataStore);
        }

        /// <summary>
        /// The listener is started by the caller.
        /// </summary>
        public IModbusSlaveNetwork CreateSlaveNetwork(TcpListener tcpListener)
        {
            return new ModbusTcpSlaveNetwork(tcpListener);
        }
    }
}
