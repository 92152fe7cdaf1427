// Stand-in for the Acn (ACN/Art-Net) library (not served by any registry): Art-Net packets over UDP,
// written from this project's callers and the public Art-Net specification.
using System.Net;
using System.Net.Sockets;
using Acn.ArtNet.Packets;
using Acn.Sockets;

namespace Acn.ArtNet.Sockets
{
    /// <summary>
    /// A UDP socket bound to the local address and the Art-Net port that sends Art-Net packets and,
    /// when opened for receiving, raises NewPacket for each Art-Net packet that arrives.
    /// </summary>
    public class ArtNetSocket : Socket
    {
        private CancellationTokenSource? _receiveCancel;
        private IPAddress _localIp = IPAddress.Any;
        private IPAddress _localSubnetMask = IPAddress.None;

        public ArtNetSocket() : base(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
        {
        }

        public event EventHandler<NewPacketEventArgs<ArtNetPacket>>? NewPacket;

        /// <summary>
        /// The local address with every host bit (those clear in the mask) set.
        /// </summary>
        public IPAddress BroadcastAddress
        {
            get
            {
                var address = _localIp.GetAddressBytes();
                var mask = _localSubnetMask.GetAddressBytes();
                for (var i = 0; i < address.Length; i++)
                {
                    address[i] |= (byte)~mask[i];
                }
                return new IPAddress(address);
            }
        }

        /// <summary>
        /// Binds to localIp:port (shared with other Art-Net sockets on the machine) with broadcast
        /// allowed; with receive set, reads packets in the background until the socket is closed.
        /// </summary>
        public void Open(IPAddress localIp, IPAddress localSubnetMask, int port, bool receive)
        {
            _localIp = localIp;
            _localSubnetMask = localSubnetMask;
            SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            EnableBroadcast = true;
            Bind(new IPEndPoint(localIp, port));

            if (receive)
            {
                _receiveCancel = new CancellationTokenSource();
                _ = ReceiveLoop(_receiveCancel.Token);
            }
        }

        public void Send(ArtNetPacket packet, IPEndPoint remote)
        {
            SendTo(packet.ToArray(), remote);
        }

        private async Task ReceiveLoop(CancellationToken cancel)
        {
            var buffer = new byte[1500];
            while (!cancel.IsCancellationRequested)
            {
                SocketReceiveFromResult result;
                try
                {
                    result = await ReceiveFromAsync(buffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0), cancel);
                }
                catch (Exception e) when (e is ObjectDisposedException or OperationCanceledException)
                {
                    return;
                }
                catch (SocketException e) when (e.SocketErrorCode != SocketError.ConnectionReset)
                {
                    return;
                }
                catch (SocketException)
                {
                    continue;
                }

                var packet = ArtNetPacket.Create(buffer, result.ReceivedBytes);
                if (packet is not null)
                {
                    NewPacket?.Invoke(this, new NewPacketEventArgs<ArtNetPacket>(packet));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _receiveCancel?.Cancel();
            }
            base.Dispose(disposing);
        }
    }
}
