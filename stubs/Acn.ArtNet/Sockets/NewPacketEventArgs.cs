// Stand-in for the Acn (ACN/Art-Net) library (not served by any registry): Art-Net packets over UDP,
// written from this project's callers and the public Art-Net specification.
namespace Acn.Sockets
{
    public class NewPacketEventArgs<TPacketType> : EventArgs
    {
        public NewPacketEventArgs(TPacketType packet)
        {
            Packet = packet;
        }

        public TPacketType Packet { get; }
    }
}
