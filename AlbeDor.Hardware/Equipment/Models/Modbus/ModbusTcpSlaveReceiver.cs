/*
 * Runs a Modbus TCP slave through NModbus, keeping coils and holding registers in an in-memory
 * store. Start binds the listener, forwards the store's write notifications to the two events and
 * begins listening in the background. Stop cancels listening, unhooks the handlers, disposes the
 * network and drops the listener. The helper methods read and write the same store that a remote
 * master writes to.
 */
using NLog;
using NModbus;
using NModbus.Data;
using System.Net;
using System.Net.Sockets;

namespace AlbeDor.Hardware.Equipment.Models.Modbus
{
    /// <summary>
    /// Modbus TCP slave imitation
    /// </summary>
    public class ModbusTcpSlaveReceiver
    {
        public string IpAddress { get; set; } = null!;
        public int Port { get; set; }
        public int UnitId { get; set; } = 0;

        private TcpListener? _tcpListener;
        private SlaveDataStore? _slaveDataStore;
        private IModbusSlaveNetwork? _slaveNetwork;
        private CancellationTokenSource? _cts;

        public event Action<ushort, ushort>? CoilRequestReceived;
        public event Action<ushort, ushort>? HoldingRegisterRequestReceived;

        /// <summary>
        /// The listener is set only after a successful Start and cleared by Stop, so it marks the
        /// running state.
        /// </summary>
        private bool IsStarted => _tcpListener is not null;

        public void Start()
        {
            if (IsStarted) return;

            // IpAddress must be a parseable address, since Parse runs outside the try.
            _tcpListener = new TcpListener(IPAddress.Parse(IpAddress), Port);
            try
            {
                _tcpListener.Start();
            }
            catch (Exception)
            {
                // If the listener cannot start, IpAddress is cleared and the receiver stays
                // stopped, so IpAddress must be set again before the next Start.
                IpAddress = string.Empty;
                _tcpListener = null;
                return;
            }
            
            _slaveDataStore = new SlaveDataStore();
            _slaveDataStore.HoldingRegisters.AfterWrite += HoldingRegistersOnAfterWrite;
            _slaveDataStore.CoilDiscretes.AfterWrite += CoilDiscretesOnAfterWrite;

            var factory = new ModbusFactory();
            var slave = factory.CreateSlave((byte)UnitId, _slaveDataStore);

            _slaveNetwork = factory.CreateSlaveNetwork(_tcpListener);
            _slaveNetwork.AddSlave(slave);

            _cts = new CancellationTokenSource();
            // Not awaited; listening continues in the background until the token is cancelled in
            // Stop.
            _slaveNetwork.ListenAsync(_cts.Token);
        }
        
        public void Stop()
        {
            if (!IsStarted) return;

            // Cancellation comes first, so the listen loop ends before the handlers and listener
            // are torn down.
            _cts!.Cancel();
            
            if (_slaveNetwork is not null)
            {
                _slaveDataStore!.CoilDiscretes.AfterWrite -= CoilDiscretesOnAfterWrite;
                _slaveDataStore!.HoldingRegisters.AfterWrite -= HoldingRegistersOnAfterWrite;
            }


            if (_slaveNetwork is not null)
            {
                _slaveNetwork.RemoveSlave(1);
                ((IDisposable?)_slaveNetwork)?.Dispose();
            }
            
            _tcpListener!.Stop();
            _tcpListener = null;
        }

        private void CoilDiscretesOnAfterWrite(object? sender, NModbus.Device.PointEventArgs e)
        {
            CoilRequestReceived?.Invoke(e.StartAddress,  e.NumberOfPoints);
        }

        private void HoldingRegistersOnAfterWrite(object? sender, NModbus.Device.PointEventArgs e)
        {
            HoldingRegisterRequestReceived?.Invoke(e.StartAddress, e.NumberOfPoints);
        }

        public ushort[] GetHoldingRegister(ushort startAddress, ushort numberOfPoints)
        { 
            // Before Start these readers return empty arrays, and GetCoil returns false.
            return _slaveDataStore?.HoldingRegisters.ReadPoints(startAddress, numberOfPoints) ?? Array.Empty<ushort>();
        }

        public void SetHoldingRegister(ushort n, ushort value)
        {
            _slaveDataStore?.HoldingRegisters.WritePoints(n, new ushort[] {value});
        }

        public bool GetCoil(ushort address)
        {
            return _slaveDataStore is not null && _slaveDataStore.CoilDiscretes.ReadPoints(address, 1)[0];
        }

        public bool[] GetCoils(ushort startAddress, ushort numberOfPoints)
        {
            return _slaveDataStore?.CoilDiscretes.ReadPoints(startAddress, numberOfPoints) ?? Array.Empty<bool>();
        }

        public void ResetCoils(ushort startAddress, ushort numberOfPoints)
        {
            // Requires a started receiver; it writes numberOfPoints false values from
            // startAddress.
            _slaveDataStore!.CoilDiscretes.WritePoints(startAddress, new bool[numberOfPoints]);
        }

        public void SetCoil(ushort n, bool value)
        {
            if (_slaveDataStore is null) return;

            // Address 0 is rejected with an ArgumentException.
            if (n == 0) throw new ArgumentException("Holding register number must be 0 < N < 65535");
            if (n == 1)
            {
                _slaveDataStore.CoilDiscretes.WritePoints(n, new bool[]{value});
                return;
            }
            
            var falseValue = new[] {false};
            for (int i = 2; i < 255; i++)
            {
                _slaveDataStore.CoilDiscretes.WritePoints(n, falseValue);
            }
            // For any n above 1, coil n ends up holding value.
            _slaveDataStore.CoilDiscretes.WritePoints(n, new bool[]{value});
        }
    }
}
