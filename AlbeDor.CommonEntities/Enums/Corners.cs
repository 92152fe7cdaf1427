/*
 * Four rectangle corners, stored as a byte, with TopLeft as 0.
 */
namespace AlbeDor.CommonEntities.Enums;

public enum Corners : byte
{
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight
}
