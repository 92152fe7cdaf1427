// Stand-in for the NModbus library (not served by any registry): a small Modbus TCP slave written
// from this project's callers and the public Modbus specification.
using System.Collections.Concurrent;
using System.Net.Sockets;

namespace NModbus
{
    /// <summary>
    /// Modbus TCP: each request is an MBAP header (transaction id, protocol id 0, length, unit id)
    /// followed by the PDU; the answer repeats the header with its own length. Requests for a unit
    /// id with no slave get no answer. Function codes 1, 3, 5, 6, 15 and 16.
    /// </summary>
    internal class ModbusTcpSlaveNetwork : IModbusSlaveNetwork
    {
        private const byte IllegalFunction = 1;
        private const byte IllegalDataAddress = 2;
        private const byte IllegalDataValue = 3;
        private const byte SlaveDeviceFailure = 4;

        private readonly TcpListener _tcpListener;
        private readonly ConcurrentDictionary<byte, IModbusSlave> _slaves = new();
        private readonly ConcurrentDictionary<TcpClient, byte> _clients = new();
        private readonly CancellationTokenSource _disposeCancel = new();

        public ModbusTcpSlaveNetwork(TcpListener tcpListener)
        {
            _tcpListener = tcpListener;
        }

        public void AddSlave(IModbusSlave slave) => _slaves[slave.UnitId] = slave;

        public void RemoveSlave(byte unitId) => _slaves.TryRemove(unitId, out _);

        public async Task ListenAsync(CancellationToken cancellationToken = default)
        {
            using var cancel = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _disposeCancel.Token);
            while (!cancel.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _tcpListener.AcceptTcpClientAsync(cancel.Token);
                }
                catch (Exception e) when (e is OperationCanceledException or ObjectDisposedException or SocketException or InvalidOperationException)
                {
                    return;
                }

                _clients[client] = 0;
                _ = ServeClient(client, cancel.Token);
            }
        }

        private async Task ServeClient(TcpClient client, CancellationToken cancel)
        {
            try
            {
                var stream = client.GetStream();
                var header = new byte[7];
                while (!cancel.IsCancellationRequested)
                {
                    await stream.ReadExactlyAsync(header, cancel);
                    var length = (header[4] << 8) | header[5];
                    if (header[2] != 0 || header[3] != 0 || length < 2 || length > 254)
                        return;

                    var pdu = new byte[length - 1];
                    await stream.ReadExactlyAsync(pdu, cancel);
                    if (!_slaves.TryGetValue(header[6], out var slave))
                        continue;

                    var answer = Apply(slave, pdu);
                    var frame = new byte[7 + answer.Length];
                    Array.Copy(header, frame, 4);
                    frame[4] = (byte)((answer.Length + 1) >> 8);
                    frame[5] = (byte)(answer.Length + 1);
                    frame[6] = header[6];
                    answer.CopyTo(frame, 7);
                    await stream.WriteAsync(frame, cancel);
                }
            }
            catch (Exception e) when (e is IOException or EndOfStreamException or OperationCanceledException or ObjectDisposedException or SocketException)
            {
            }
            finally
            {
                _clients.TryRemove(client, out _);
                client.Dispose();
            }
        }

        private static byte[] Apply(IModbusSlave slave, byte[] pdu)
        {
            var function = pdu[0];
            // Every other function code gets an illegal-function error here, including 2 (read
            // discrete inputs) and 4 (read input registers). NModbus serves those from its
            // discrete-input and input-register tables; the data store in this stub has no such
            // tables.
            if (function is not (1 or 3 or 5 or 6 or 15 or 16))
                return Error(function, IllegalFunction);
            if (pdu.Length < 5)
                return Error(function, IllegalDataValue);

            var address = Word(pdu, 1);
            var value = Word(pdu, 3);
            var coils = slave.DataStore.CoilDiscretes;
            var registers = slave.DataStore.HoldingRegisters;
            try
            {
                switch (function)
                {
                    case 1:
                    {
                        if (value is < 1 or > 2000) return Error(function, IllegalDataValue);
                        if (address + value > 65536) return Error(function, IllegalDataAddress);
                        var bits = coils.ReadPoints(address, value);
                        var answer = new byte[2 + (value + 7) / 8];
                        answer[0] = function;
                        answer[1] = (byte)(answer.Length - 2);
                        for (var i = 0; i < bits.Length; i++)
                        {
                            if (bits[i]) answer[2 + i / 8] |= (byte)(1 << (i % 8));
                        }
                        return answer;
                    }
                    case 3:
                    {
                        if (value is < 1 or > 125) return Error(function, IllegalDataValue);
                        if (address + value > 65536) return Error(function, IllegalDataAddress);
                        var words = registers.ReadPoints(address, value);
                        var answer = new byte[2 + 2 * value];
                        answer[0] = function;
                        answer[1] = (byte)(2 * value);
                        for (var i = 0; i < words.Length; i++)
                        {
                            answer[2 + 2 * i] = (byte)(words[i] >> 8);
                            answer[3 + 2 * i] = (byte)words[i];
                        }
                        return answer;
                    }
                    case 5:
                        if (value is not (0xFF00 or 0x0000)) return Error(function, IllegalDataValue);
                        coils.WritePoints(address, new[] { value == 0xFF00 });
                        return pdu[..5];
                    case 6:
                        registers.WritePoints(address, new[] { value });
                        return pdu[..5];
                    case 15:
                    {
                        if (value is < 1 or > 1968 || pdu.Length < 6 || pdu[5] != (value + 7) / 8 || pdu.Length < 6 + pdu[5])
                            return Error(function, IllegalDataValue);
                        if (address + value > 65536) return Error(function, IllegalDataAddress);
                        var bits = new bool[value];
                        for (var i = 0; i < bits.Length; i++)
                        {
                            bits[i] = (pdu[6 + i / 8] & (1 << (i % 8))) != 0;
                        }
                        coils.WritePoints(address, bits);
                        return pdu[..5];
                    }
                    default:
                    {
                        if (value is < 1 or > 123 || pdu.Length < 6 || pdu[5] != 2 * value || pdu.Length < 6 + pdu[5])
                            return Error(function, IllegalDataValue);
                        if (address + value > 65536) return Error(function, IllegalDataAddress);
                        var words = new ushort[value];
                        for (var i = 0; i < words.Length; i++)
                        {
                            words[i] = Word(pdu, 6 + 2 * i);
                        }
                        registers.WritePoints(address, words);
                        return pdu[..5];
                    }
                }
            }
            catch (Exception)
            {
                // A fault in the data store or in a handler of its events.
                return Error(function, SlaveDeviceFailure);
            }
        }

        private static ushort Word(byte[] data, int index) => (ushort)((data[index] << 8) | data[index + 1]);

        private static byte[] Error(byte function, byte code) => new[] { (byte)(function | 0x80), code };

        public void Dispose()
        {
            _disposeCancel.Cancel();
            foreach (var client in _clients.Keys)
            {
                client.Dispose();
            }
            _clients.Clear();
        }
    }
}
