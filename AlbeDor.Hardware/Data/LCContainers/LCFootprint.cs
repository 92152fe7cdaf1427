using AlbeDor.Hardware.Data.Compare;

namespace AlbeDor.Hardware.Data.LCContainers
{
    /// <summary>
    /// A block of Footprint channels that takes its values from the frame at ColorIndex and puts
    /// them into the universe buffer at DmxAddress (both counted from 0).
    /// </summary>
    public class LCFootprint : IEquatable<LCFootprint>
    {
        public LCFootprint(int dmxAddress, int footprint, int colorIndex)
        {
            DmxAddress = dmxAddress;
            Footprint = footprint;
            ColorIndex = colorIndex;
        }

        public int DmxAddress { get; }
        public int Footprint { get; }
        public int ColorIndex { get; }

        /// <summary>
        /// Copies the block; the part that falls outside the frame or the buffer is left out.
        /// </summary>
        public void PlaceData(byte[] destination, byte[] source)
        {
            var count = Math.Min(Footprint, Math.Min(source.Length - ColorIndex, destination.Length - DmxAddress));
            if (count > 0)
            {
                Array.Copy(source, ColorIndex, destination, DmxAddress, count);
            }
        }

        public override bool Equals(object? other)
            => Equals(other as LCFootprint);

        public bool Equals(LCFootprint? other)
            => other is not null && DmxAddress == other.DmxAddress && Footprint == other.Footprint && ColorIndex == other.ColorIndex;

        public override int GetHashCode() => HashCode.Combine(DmxAddress, Footprint, ColorIndex);

        public static bool operator ==(LCFootprint? lhs, LCFootprint? rhs) => Comparator.EqualsOperator(lhs, rhs);

        public static bool operator !=(LCFootprint? lhs, LCFootprint? rhs) => !(lhs == rhs);
    }
}
