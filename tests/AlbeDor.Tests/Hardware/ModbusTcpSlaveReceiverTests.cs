using System.Net;
using System.Net.Sockets;
using AlbeDor.Hardware.Equipment.Models.Modbus;
using Xunit;

namespace AlbeDor.Tests.Hardware
{
    /// <summary>
    /// The receiver on 127.0.0.1 and a Modbus TCP client written here over a raw TcpClient.
    /// </summary>
    public class ModbusTcpSlaveReceiverTests : IDisposable
    {
        /// <summary>
        /// The port is chosen before the receiver starts; Dispose stops the receiver.
        /// </summary>
        private readonly ModbusTcpSlaveReceiver _receiver = new() { IpAddress = "127.0.0.1", Port = FreePort(), UnitId = 1 };

        public void Dispose() => _receiver.Stop();

        [Fact]
        public async Task ClientWritesACoilAndARegister_TheReceiverRaisesItsEventsWithTheValues()
        {
            var coils = new List<(ushort Start, ushort Count, bool Value)>();
            var registers = new List<(ushort Start, ushort Count, ushort Value)>();
            // The handlers read the stored value while the event is being raised, so the asserts
            // also show that the value is stored before the event fires.
            _receiver.CoilRequestReceived += (start, count) => coils.Add((start, count, _receiver.GetCoil(start)));
            _receiver.HoldingRegisterRequestReceived += (start, count) => registers.Add((start, count, _receiver.GetHoldingRegister(start, count)[0]));
            _receiver.Start();
            using var client = new TcpClient();
            await client.ConnectAsync(IPAddress.Loopback, _receiver.Port);

            // Function 5 writes coil 101 with 0xFF00 for on, and function 6 writes register 112
            // with 0x012C = 300. Each write answer echoes its request PDU.
            var coilAnswer = await RequestAsync(client, 5, 0, 101, 0xFF, 0x00);
            var registerAnswer = await RequestAsync(client, 6, 0, 112, 0x01, 0x2C);

            Assert.Equal(new byte[] { 5, 0, 101, 0xFF, 0x00 }, coilAnswer);
            Assert.Equal(new byte[] { 6, 0, 112, 0x01, 0x2C }, registerAnswer);
            Assert.Equal(new[] { ((ushort)101, (ushort)1, true) }, coils);
            Assert.Equal(new[] { ((ushort)112, (ushort)1, (ushort)300) }, registers);
        }

        [Fact]
        public async Task ValuesTheProgramSets_AreReadByTheClient()
        {
            _receiver.Start();
            _receiver.SetHoldingRegister(1, 7);
            _receiver.SetCoil(1, true);
            using var client = new TcpClient();
            await client.ConnectAsync(IPAddress.Loopback, _receiver.Port);

            // Function 3 reads 2 registers from 0: the answer is the function, byte count 4 and
            // two big-endian values, 0 and 7. Function 1 reads 3 coils into one byte, bit i for
            // coil i, so 0b010 means only coil 1 is on.
            var registers = await RequestAsync(client, 3, 0, 0, 0, 2);
            var coils = await RequestAsync(client, 1, 0, 0, 0, 3);

            Assert.Equal(new byte[] { 3, 4, 0, 0, 0, 7 }, registers);
            Assert.Equal(new byte[] { 1, 1, 0b010 }, coils);
        }

        [Fact]
        public async Task Start_OnAPortInUse_ClearsTheAddressAndCanBeTriedAgain()
        {
            // The listener holds the port, so the receiver's Start cannot bind and clears
            // IpAddress instead of throwing.
            var busy = new TcpListener(IPAddress.Loopback, _receiver.Port);
            busy.Start();
            _receiver.Start();
            Assert.Equal(string.Empty, _receiver.IpAddress);
            busy.Stop();

            // After the port is released and the address restored, Start binds, and a write of
            // register 1 is echoed.
            _receiver.IpAddress = "127.0.0.1";
            _receiver.Start();
            using var client = new TcpClient();
            await client.ConnectAsync(IPAddress.Loopback, _receiver.Port);
            Assert.Equal(new byte[] { 6, 0, 1, 0, 1 }, await RequestAsync(client, 6, 0, 1, 0, 1));
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding port 0 lets the system pick a port; the listener is stopped so the receiver
            // can bind it.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A static counter shared by all requests, so each request gets the next transaction id.
        /// </summary>
        private static ushort _transaction;

        /// <summary>
        /// Sends the PDU to unit 1 behind an MBAP header and returns the PDU of the answer.
        /// </summary>
        private static async Task<byte[]> RequestAsync(TcpClient client, params byte[] pdu)
        {
            var transaction = ++_transaction;
            // The MBAP header is 7 bytes: transaction id, a zero protocol id, length and unit id.
            // The length counts the unit id plus the PDU, and only its low byte is set.
            var frame = new byte[7 + pdu.Length];
            frame[0] = (byte)(transaction >> 8);
            frame[1] = (byte)transaction;
            frame[5] = (byte)(pdu.Length + 1);
            frame[6] = 1;
            pdu.CopyTo(frame, 7);
            var stream = client.GetStream();
            await stream.WriteAsync(frame);

            using var timeout = new CancellationTokenSource(3000);
            var header = new byte[7];
            await stream.ReadExactlyAsync(header, timeout.Token);
            // The answer must echo the transaction and protocol ids.
            Assert.Equal(frame[..4], header[..4]);
            // The header length minus the unit id byte is the PDU size; a length of 6 for a write
            // echo gives a 5-byte PDU.
            var answer = new byte[((header[4] << 8) | header[5]) - 1];
            await stream.ReadExactlyAsync(answer, timeout.Token);
            return answer;
        }
    }
}
