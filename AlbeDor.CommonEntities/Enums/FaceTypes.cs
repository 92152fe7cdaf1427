/*
 * Box face identifiers stored as a byte, with None as 0 meaning no face.
 */
namespace AlbeDor.CommonEntities.Enums;

public enum FaceTypes : byte
{
	None,
	Front,
	Back,
	Right,
	Left,
	Top,
	Bottom
}
