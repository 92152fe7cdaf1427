// Stand-in for the Acn (ACN/Art-Net) library (not served by any registry): Art-Net packets over UDP,
// written from this project's callers and the public Art-Net specification.
namespace Acn.ArtNet.Packets
{
    /// <summary>
    /// ArtSync (opcode 0x5200): protocol version and two zero aux bytes; tells the nodes to output the
    /// DMX they hold.
    /// </summary>
    public class ArtSyncPacket : ArtNetPacket
    {
        public ArtSyncPacket() : base(ArtNetOpCodes.Sync)
        {
        }

        protected override void WriteData(Stream stream)
        {
            stream.WriteByte(ProtocolVersion >> 8);
            stream.WriteByte(ProtocolVersion & 0xFF);
            stream.WriteByte(0);
            stream.WriteByte(0);
        }
    }
}
