// Stand-in for the Acn (ACN/Art-Net) library (not served by any registry): Art-Net packets over UDP,
// written from this project's callers and the public Art-Net specification.
using System.Text;

namespace Acn.ArtNet.Packets
{
    /// <summary>
    /// An Art-Net packet: the "Art-Net\0" id, the opcode (little-endian), then the opcode's body.
    /// </summary>
    public abstract class ArtNetPacket
    {
        private const int HeaderLength = 10;
        /// <summary>Art-Net protocol revision 14, sent big-endian.</summary>
        public const ushort ProtocolVersion = 14;
        private static readonly byte[] Id = Encoding.ASCII.GetBytes("Art-Net\0");

        protected ArtNetPacket(ArtNetOpCodes opCode)
        {
            OpCode = opCode;
        }

        public ArtNetOpCodes OpCode { get; }

        public byte[] ToArray()
        {
            using var stream = new MemoryStream();
            stream.Write(Id);
            stream.WriteByte((byte)((ushort)OpCode & 0xFF));
            stream.WriteByte((byte)((ushort)OpCode >> 8));
            WriteData(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Writes the body after the opcode.
        /// </summary>
        protected abstract void WriteData(Stream stream);

        /// <summary>
        /// Reads a received datagram; null when it is not Art-Net or its opcode is not one known here.
        /// </summary>
        public static ArtNetPacket? Create(byte[] data, int length)
        {
            if (length < HeaderLength || !data.AsSpan(0, Id.Length).SequenceEqual(Id))
                return null;

            var opCode = (ArtNetOpCodes)(data[8] | (data[9] << 8));
            switch (opCode)
            {
                case ArtNetOpCodes.Dmx:
                    return ArtNetDmxPacket.Read(data, length);
                case ArtNetOpCodes.Sync:
                    return new ArtSyncPacket();
                default:
                    return null;
            }
        }
    }
}
