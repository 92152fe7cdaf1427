// Stand-in for the Acn (ACN/Art-Net) library (not served by any registry): Art-Net packets over UDP,
// written from this project's callers and the public Art-Net specification.
namespace Acn.ArtNet.Packets
{
    /// <summary>
    /// ArtDmx (opcode 0x5000): protocol version, sequence (0: no reordering), physical port (0),
    /// 15-bit port-address (little-endian), data length (big-endian, even, 2..512), then the DMX slots.
    /// </summary>
    public class ArtNetDmxPacket : ArtNetPacket
    {
        private const int BodyStart = 18;

        public ArtNetDmxPacket() : base(ArtNetOpCodes.Dmx)
        {
        }

        public short Universe { get; set; }

        public byte[] DmxData { get; set; } = Array.Empty<byte>();

        protected override void WriteData(Stream stream)
        {
            // The length on the wire is even; an odd slot count is padded with one zero slot.
            var length = Math.Min(DmxData.Length + (DmxData.Length & 1), 512);
            stream.WriteByte(ProtocolVersion >> 8);
            stream.WriteByte(ProtocolVersion & 0xFF);
            stream.WriteByte(0);
            stream.WriteByte(0);
            stream.WriteByte((byte)(Universe & 0xFF));
            stream.WriteByte((byte)((Universe >> 8) & 0x7F));
            stream.WriteByte((byte)(length >> 8));
            stream.WriteByte((byte)(length & 0xFF));
            var data = new byte[length];
            Array.Copy(DmxData, data, Math.Min(DmxData.Length, length));
            stream.Write(data);
        }

        internal static ArtNetDmxPacket? Read(byte[] data, int length)
        {
            if (length < BodyStart)
                return null;

            var dataLength = Math.Min((data[16] << 8) | data[17], length - BodyStart);
            return new ArtNetDmxPacket
            {
                Universe = (short)((data[14] | (data[15] << 8)) & 0x7FFF),
                DmxData = data.AsSpan(BodyStart, dataLength).ToArray()
            };
        }
    }
}
