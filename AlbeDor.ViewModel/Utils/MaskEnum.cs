/*
 * Mask kinds for masked text editors, numeric or RegEx, stored as a byte.
 */
namespace AlbeDor.ViewModel.Utils;

public enum MaskEnum : byte
{
    Numeric,
    RegEx
}
