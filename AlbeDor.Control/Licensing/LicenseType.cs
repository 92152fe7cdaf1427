/*
 * Identifies which product a license belongs to, stored in one byte.
 */
namespace AlbeDor.Control.Licensing;

public enum LicenseType : byte
{
    AlbeDor = 1,
    RdmTuner = 2,
}
