/*
 * Each test builds a HardwareManager from a licence stub, a settings service and an LCMap holding
 * one Art-Net device, calls SendFrame and parses the ArtDmx packets the test socket receives. Each
 * packet carries the 8-byte ID, opcode 0x5000 little-endian at 8 and protocol 14 big-endian at 10.
 * The universe is little-endian at 14 and the data length big-endian at 16, with data from 18. A
 * universe over 512 slots is split into consecutive 512-slot Art-Net universes whose numbers
 * follow from the device port.
 */
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Hardware.Data.LCContainers;
using AlbeDor.Hardware.Equipment;
using AlbeDor.Hardware.Equipment.Licensing;
using AlbeDor.Hardware.Equipment.Settings;
using Xunit;

namespace AlbeDor.Tests.Hardware
{
    /// <summary>
    /// HardwareManager with a map of one Art-Net device whose endpoint is a UDP socket of the test
    /// on 127.0.0.1; the hardware setting points the Art-Net socket at 127.0.0.1 too.
    /// </summary>
    public class HardwareManagerArtNetTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port; the device is given the socket's actual local
        /// endpoint.
        /// </summary>
        private readonly UdpClient _node = new(new IPEndPoint(IPAddress.Loopback, 0));
        /// <summary>
        /// A random folder name under the temp path, handed to SettingsService as the application
        /// settings path.
        /// </summary>
        private readonly string _settingsFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose() => _node.Dispose();

        [Fact]
        public async Task SendFrame_PlacesTheFootprintsIntoTheUniverseAndSendsItAsArtDmx()
        {
            var universe = new LCUniverse(0, 512);
            // As the expected bytes show, the footprint at slot 0 takes 3 slots from frame offset
            // 3 (4, 5, 6), and the one at slot 10 takes 2 slots from offset 0 (1, 2).
            universe.Add(0, 3, 3);
            universe.Add(10, 2, 0);
            var manager = CreateManager(new LicenseControllerForTest(), universe);

            manager.SendFrame(new byte[] { 1, 2, 3, 4, 5, 6 });

            var packet = await ReceiveAsync();
            Assert.Equal("Art-Net\0", Encoding.ASCII.GetString(packet, 0, 8));
            Assert.Equal(0x5000, BinaryPrimitives.ReadUInt16LittleEndian(packet.AsSpan(8)));
            // The protocol version field, sent big-endian.
            Assert.Equal(14, BinaryPrimitives.ReadUInt16BigEndian(packet.AsSpan(10)));
            // The universe added on device port 3 goes out as Art-Net universe 3.
            Assert.Equal(3, BinaryPrimitives.ReadUInt16LittleEndian(packet.AsSpan(14)));
            Assert.Equal(512, BinaryPrimitives.ReadUInt16BigEndian(packet.AsSpan(16)));
            var expected = new byte[512];
            expected[0] = 4; expected[1] = 5; expected[2] = 6;
            expected[10] = 1; expected[11] = 2;
            // Slots outside the footprints stay zero, and the data is the full 512 slots.
            Assert.Equal(expected, packet[18..]);
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public async Task SendFrame_WhileTheLicenceBlocksOutput_SendsNothing(bool keyChanged, bool demoFinished)
        {
            var universe = new LCUniverse(0, 512);
            universe.Add(0, 1, 0);
            var licence = new LicenseControllerForTest { IsKeyChanged = keyChanged, IsDemoModeFinished = demoFinished };
            var manager = CreateManager(licence, universe);

            manager.SendFrame(new byte[] { 255 });

            // With no packet within 500 ms the receive is cancelled; that cancellation is the
            // passing result, and ThrowsAnyAsync also accepts derived types such as
            // TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => ReceiveAsync(500));
        }

        [Fact]
        public async Task SendFrame_A1024SlotUniverseGoesAsTwoPacketsOnUniverses2UMinus1And2U()
        {
            // With k = size / 512 packets per universe on port P, the universes are k·P-k+1 to
            // k·P. For 1024 slots on port 3 that is 5 and 6.
            var universe = new LCUniverse(0, 1024);
            universe.Add(511, 2, 0);
            var manager = CreateManager(new LicenseControllerForTest(), universe);

            manager.SendFrame(new byte[] { 7, 9 });

            var first = await ReceiveAsync();
            var second = await ReceiveAsync();
            Assert.Equal(5, BinaryPrimitives.ReadUInt16LittleEndian(first.AsSpan(14)));
            Assert.Equal(6, BinaryPrimitives.ReadUInt16LittleEndian(second.AsSpan(14)));
            // Slot 511 is the last of the first packet, and slot 512 is slot 0 of the second.
            Assert.Equal(7, first[18 + 511]);
            Assert.Equal(9, second[18]);
        }

        [Fact]
        public async Task SendFrame_2048SlotUniversesOnPorts3And4GoOnUniverses9To12And13To16()
        {
            var universe = new LCUniverse(0, 2048);
            universe.Add(0, 1, 0);
            var next = new LCUniverse(0, 2048);
            next.Add(0, 1, 1);
            var manager = CreateManager(new LicenseControllerForTest(), universe, next);

            manager.SendFrame(new byte[] { 7, 9 });

            // Packets may arrive in any order, so each is keyed by its universe, keeping its first
            // data byte.
            var firstSlots = new Dictionary<int, byte>();
            for (var i = 0; i < 8; i++)
            {
                var packet = await ReceiveAsync();
                firstSlots[BinaryPrimitives.ReadUInt16LittleEndian(packet.AsSpan(14))] = packet[18];
            }
            // By k·P-k+1 to k·P with k = 4, port 3 gives universes 9 to 12 and port 4 gives 13 to
            // 16. The footprint at slot 0 puts 7 into 9 and 9 into 13.
            Assert.Equal(Enumerable.Range(9, 8), firstSlots.Keys.Order());
            Assert.Equal(7, firstSlots[9]);
            Assert.Equal(9, firstSlots[13]);
        }

        private HardwareManager CreateManager(LicenseControllerForTest licence, LCUniverse universe, LCUniverse? next = null)
        {
            var settings = new HardwareSettings();
            settings.IpAddress.Value = "127.0.0.1";
            var settingsService = new SettingsService { ApplicationSettingsPath = _settingsFolder };
            settingsService.Register(SettingsType.Hardware, settings, "HardwareSettings");
            var manager = new HardwareManager(licence, settingsService);

            var device = new LCArtNetDevice((IPEndPoint)_node.Client.LocalEndPoint!);
            device.AddUniverse(universe, 3);
            if (next != null) device.AddUniverse(next, 4);
            var map = new LCMap();
            map.Add(device);
            manager.SetMap(map, universe.Footprints.Sum(f => f.Footprint));
            return manager;
        }

        private async Task<byte[]> ReceiveAsync(int milliseconds = 3000)
        {
            // The token cancels the receive after the given milliseconds, three seconds by
            // default.
            using var timeout = new CancellationTokenSource(milliseconds);
            return (await _node.ReceiveAsync(timeout.Token)).Buffer;
        }

        /// <summary>
        /// Answers the questions HardwareManager asks; no key is involved.
        /// </summary>
        private class LicenseControllerForTest : ILicenseController
        {
            /// <summary>
            /// The events are declared to fulfil the interface and are never raised.
            /// </summary>
            public event Action? LicenseChanged;
            public event Action? DemoModeExpired;
            public uint GetCurrentKeyDmxCount => 0;
            public uint GetCurrentKeyChannelsCount => 0;
            public bool IsDemoModeStarted => true;
            /// <summary>
            /// Both flags are false unless a test sets them, and then output flows.
            /// </summary>
            public bool IsDemoModeFinished { get; init; }
            public bool IsKeyChanged { get; init; }
            public void StartControl() { }
            public void StartDemoMode() { }
            public void CheckLicense() { }
        }
    }
}
