// Stand-in for the NModbus library (not served by any registry): a small Modbus TCP slave written
// from this project's callers and the public Modbus specification.
namespace NModbus
{
    public interface IModbusSlaveNetwork : IDisposable
    {
        void AddSlave(IModbusSlave slave);

        void RemoveSlave(byte unitId);

        /// <summary>
        /// Accepts clients and answers their requests until the token is cancelled.
        /// </summary>
        Task ListenAsync(CancellationToken cancellationToken = default);
    }
}
