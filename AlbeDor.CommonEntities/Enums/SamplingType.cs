/*
 * Byte-backed sampling modes: Linear (0), Nearest (1) and Wrap (2).
 */
namespace AlbeDor.CommonEntities.Enums;

public enum SamplingType : byte
{
	Linear,
	Nearest,
	Wrap,
}
