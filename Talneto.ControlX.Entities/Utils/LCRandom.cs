namespace Talneto.ControlX.Entities.Utils;

/// <summary>
/// Random values for the effects' random colours, angles and directions, shared across threads.
/// </summary>
public static class LCRandom
{
    /// <summary>
    /// A value from 0 to maxValue - 1.
    /// </summary>
    public static int RandomNext(int maxValue)
    {
        return Random.Shared.Next(maxValue);
    }

    public static byte RandomNextByte()
    {
        return (byte)Random.Shared.Next(256);
    }

    /// <summary>
    /// A well-mixed value that depends only on its arguments, so an effect gives the same picture
    /// whenever the same tick is played again.
    /// </summary>
    public static uint Hash(int a, int b, long c)
    {
        unchecked
        {
            uint h = (uint)a * 0x9E3779B1u;
            h ^= (uint)b * 0x85EBCA77u + (h << 6) + (h >> 2);
            h ^= (uint)c * 0xC2B2AE3Du + (uint)(c >> 32) + (h << 6) + (h >> 2);
            h ^= h >> 16;
            h *= 0x7FEB352Du;
            h ^= h >> 15;
            h *= 0x846CA68Bu;
            h ^= h >> 16;
            return h;
        }
    }
}
