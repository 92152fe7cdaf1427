/*
 * Byte-backed choice between 3D mode (0) and 2D mode (1).
 */
namespace AlbeDor.CommonEntities.Enums;

public enum GraphicTypes : byte
{
	Mode3D,
	Mode2D
}
