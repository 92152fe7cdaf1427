/*
 * Holds the DMX footprints patched into one universe and builds an output byte array from them.
 * Add records each footprint and tracks the highest end address. GetBuffer uses that end address
 * when a trimmed packet is asked for, and otherwise sizes the array to DmxSize. Equality and
 * hashing use the id and the footprints in the order they were added.
 */
using System;
using System.Collections.Generic;
using AlbeDor.Hardware.Data.Interfaces;

namespace AlbeDor.Hardware.Data.LCContainers
{
    /// <summary>
    /// Data container for DMX universes.
    /// </summary>
    public class LCUniverse : IEquatable<LCUniverse>, ILCContainer
    {
        /// <summary>
        /// This is an exclusive end address: after Add(10, 3, …) and then Add(1, 4, …) it stays 13,
        /// because 1 + 4 = 5.
        /// </summary>
        int _lastAddress;

        int Id { get; }

        readonly List<LCFootprint> _footprints = new List<LCFootprint>();
        public LCUniverse(int id, int dmxSize)
        {
            Id = id;
            DmxSize = dmxSize;
        }
        public List<LCFootprint> Footprints => _footprints;

        public int DmxSize { get; }

        public void Add(int dmxAddress, int footprint, int colorIndex)
        {
            _footprints.Add(new LCFootprint(dmxAddress, footprint, colorIndex));

            var lastAddress = dmxAddress + footprint;

            if (lastAddress > _lastAddress)
            {
                _lastAddress = lastAddress;
            }
        }

        public byte[] GetBuffer(byte[] source, bool fullSizePacket = true)
        {
            // A trimmed buffer is _lastAddress bytes long, so it is empty when nothing has been
            // added.
            int bufferSize = fullSizePacket ? DmxSize : _lastAddress;

            var result = new byte[bufferSize];

            _footprints.ForEach(x => x.PlaceData(result, source));

            return result;
        }

        public override bool Equals(object? other)
            => Equals(other as LCUniverse);


        public bool Equals(LCUniverse? other)
        {
            if (other == null || Id != other.Id
                              || _footprints.Count != other._footprints.Count)
            {
                return false;
            }

            for (var i = 0; i < _footprints.Count; i++)
            {
                if (_footprints[i] != other._footprints[i])
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hashCode = Id;
            foreach (var ft in _footprints)
            {
                // This binds as (hashCode * 31) ^ ft.GetHashCode(), so footprint order changes the
                // result.
                hashCode = hashCode * 31 ^ ft.GetHashCode();
            }
            return hashCode;
        }
    }
}
