/*
 * Sends DMX data to Art-Net devices over a single ArtNetSocket bound to a local address and mask.
 * The constructor tries to open the socket straight away. While the gateway is closed, each device
 * send only retries opening, at most once per second, and that frame is dropped. Each universe
 * buffer is split into 512-byte Art-Net DMX packets sent to the device's endpoint. SendFrameSync
 * broadcasts an ArtSync packet, and Dispose releases the socket.
 */
using Acn.ArtNet.Packets;
using Acn.ArtNet.Sockets;
using AlbeDor.Hardware.Data;
using AlbeDor.Hardware.Data.LCContainers;
using AlbeDor.Hardware.Equipment.Interfaces;
using NLog;
using System.Net;
using System.Net.Sockets;

namespace AlbeDor.Hardware.Equipment.Models.Gateway
{
    public class ArtNetGateway : IHardwareGateway, IDisposable
    {
        private const int ArtNetPort = 6454;
        private readonly IPAddress _address;
        private readonly IPAddress _mask;

        private ArtNetSocket? _artNetSocket;
        private DateTime _lastTryTime;

        public ArtNetGateway(IPAddress address, IPAddress mask)
        {
            _artNetSocket = null;
            _address = address;
            _mask = mask;
            // Starting the timestamp three seconds back lets the first TryOpen pass the one-second
            // throttle.
            _lastTryTime = DateTime.Now - TimeSpan.FromSeconds(3);
            TryOpen();
        }

        public SystemType SystemType => SystemType.ArtNet;
        public bool IsOpen { get; set; }

        private void TryOpen()
        {
            // Calls less than a second after the previous attempt return without changing IsOpen.
            if (DateTime.Now - _lastTryTime < TimeSpan.FromSeconds(1)) return;
            _lastTryTime = DateTime.Now;

            try
            {
                _artNetSocket?.Dispose();
                _artNetSocket = new ArtNetSocket();
                _artNetSocket.Open(_address, _mask, ArtNetPort, false);
                // The socket counts as open only if it is writable right now and has no pending
                // input. Any exception during setup leaves it closed.
                IsOpen = _artNetSocket.Poll(0, SelectMode.SelectWrite) && _artNetSocket.Available == 0;
            }
            catch (Exception)
            {
                IsOpen = false;
            }
        }

        private void SendDmx(IPEndPoint deviceEndPoint, short universe, int packetSize, byte[] buf)
        {
            // Multi-packet sizes count universes from n·(u−1)+1, n being the packets per buffer; for
            // example u = 3 gives 17 to 24 for a 4096 buffer.
            var universeIndex = (short)(packetSize / 512 * (universe - 1) + 1);
            // Only sizes of 512, 1024, 2048 and 4096 are sent; any other size sends nothing. buf
            // must hold at least packetSize bytes, or ArraySegment throws.
            switch (packetSize)
            {
                // A single packet carries the whole buffer under the given universe number, which
                // equals universeIndex for this size.
                case 512:
                    var packet = new ArtNetDmxPacket {Universe = universe, DmxData = buf};
                    _artNetSocket!.Send(packet, deviceEndPoint);
                    break;
                // For example, universe 2 gives index 2·1+1 = 3, so the two halves go to universes
                // 3 and 4.
                case 1024:
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 0, 512).ToArray()};
                    _artNetSocket!.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex, DmxData = new ArraySegment<byte>(buf, 512, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    break;
                case 2048:
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 0, 512).ToArray()};
                    _artNetSocket!.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 512, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 1024, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex, DmxData = new ArraySegment<byte>(buf, 1536, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    break;
                case 4096:
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 0, 512).ToArray()};
                    _artNetSocket!.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 512, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 1024, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 1536, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 2048, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 2560, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex++, DmxData = new ArraySegment<byte>(buf, 3072, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    packet = new ArtNetDmxPacket {Universe = universeIndex, DmxData = new ArraySegment<byte>(buf, 3584, 512).ToArray()};
                    _artNetSocket.Send(packet, deviceEndPoint);
                    break;
            }
        }

        /// <summary>
        /// Devices that are not Art-Net devices are ignored. For the rest, each universe's port key
        /// becomes the Art-Net universe number, narrowed to short.
        /// </summary>
        public void SendDmx(LCDevice device, byte[] frame)
        {
            if (device is not LCArtNetDevice artNetDevice) return;
            if (IsOpen)
            {
                foreach (var (universeIndex, universe) in device.Universes)
                {
                    SendDmx(artNetDevice.IpEndPoint, (short)universeIndex,  universe.DmxSize, universe.GetBuffer(frame, true));
                }
            }
            else
            {
                TryOpen();
            }
        }

        public void SendFrameSync()
        {
            // Nothing is broadcast while the socket is not open; no reopen is tried here.
            if (IsOpen)
            {
                var frameSyncPacket = new ArtSyncPacket();
                var broadcastEndPoint = new IPEndPoint(_artNetSocket!.BroadcastAddress, ArtNetPort);
                _artNetSocket.Send(frameSyncPacket, broadcastEndPoint);
            }
        }

        #region IDisposable

        private void ReleaseUnmanagedResources()
        {

        }

        /// <summary>
        /// The socket is disposed only on explicit Dispose, because the finalizer passes false.
        /// </summary>
        private void Dispose(bool disposing)
        {
            ReleaseUnmanagedResources();
            if (disposing)
            {
                _artNetSocket?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ArtNetGateway()
        {
            Dispose(false);
        }
        #endregion
    }

    /// <summary>
    /// Message event args for EventHandler
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(object address, byte[] message)
        {
            Address = address;
            Message = message;
        }

        public object Address { get; }
        public byte[] Message { get; }
    }
}
