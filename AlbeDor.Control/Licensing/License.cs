/*
 * Describes a license as a type, a channel count and a serial number. The channel count is built
 * from a DMX universe count at 512 channels each. One cached empty license serves as the invalid
 * default. Two licenses are equal when their type, channel count and serial match, with the serial
 * compared ignoring case.
 */
using System;

namespace AlbeDor.Control.Licensing;

public class License
{
    /// <summary>
    /// Created on the first EmptyLicense call and returned by every later call.
    /// </summary>
    private static License? _emptyLicense;

    public LicenseType LicenseType { get; }
    public uint ChannelsCount { get; }

    /// <summary>
    /// Integer division reverses the constructor's multiply, so a license built with 4 universes
    /// has 2048 channels and reports 4 here.
    /// </summary>
    public uint DmxCount => ChannelsCount / 512;
    public string SerialNumber { get; }

    /// <summary>
    /// The empty license fails on both counts, since it has 0 channels and an empty serial.
    /// </summary>
    public bool IsValid => ChannelsCount > 0 && !string.IsNullOrEmpty(SerialNumber);

    public License(LicenseType licenseType, short dmxCount, string serialNumber)
    {
        LicenseType = licenseType;
        // Each DMX universe carries 512 channels, so 2 gives 1024.
        ChannelsCount = (uint) (dmxCount * 512);
        SerialNumber = serialNumber;
    }

    public static License EmptyLicense()
    {
        _emptyLicense ??= new License(LicenseType.AlbeDor, 0, string.Empty);
        return _emptyLicense;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Requires the exact same runtime type, so an instance of a derived type never equals a
        // plain License here.
        if (obj.GetType() != GetType()) return false;
        return Equals((License)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Mixes the three fields with the multiplier 397. The unchecked block lets the
            // multiply wrap on overflow instead of throwing.
            var hashCode = (int)LicenseType;
            hashCode = (hashCode * 397) ^ (int)ChannelsCount;
            hashCode = (hashCode * 397) ^ (SerialNumber != null ? SerialNumber.GetHashCode() : 0);
            return hashCode;
        }
    }

    /// <summary>
    /// Two nulls are equal and one null is unequal. Otherwise the comparison binds to the private
    /// field-by-field Equals.
    /// </summary>
    public static bool operator ==(License? license1, License? license2)
    {
        if (license1 is null)
        {
            if (license2 is null)
            {
                return true;
            }

            return false;
        }

        if (license2 is null)
        {
            return false;
        }

        return license1.Equals(license2);
    }

    public static bool operator !=(License license1, License license2)
    {
        return !(license1 == license2);
    }

    private bool Equals(License other)
    {
        return LicenseType == other.LicenseType &&
               ChannelsCount == other.ChannelsCount &&
               SerialNumber.Equals(other.SerialNumber, StringComparison.InvariantCultureIgnoreCase);
    }
}
