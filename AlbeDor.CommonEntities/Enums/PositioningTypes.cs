/*
 * Byte-backed choice between positioning (0) and magnification (1).
 */
namespace AlbeDor.CommonEntities.Enums;

public enum PositioningTypes : byte
{
	Positioning,
	Magnification
}
