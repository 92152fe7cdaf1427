// Stand-in for the Acn (ACN/Art-Net) library (not served by any registry): Art-Net packets over UDP,
// written from this project's callers and the public Art-Net specification.
namespace Acn.ArtNet
{
    /// <summary>
    /// Art-Net opcodes, sent little-endian after the "Art-Net\0" id.
    /// </summary>
    public enum ArtNetOpCodes : ushort
    {
        Dmx = 0x5000,
        Sync = 0x5200
    }
}
