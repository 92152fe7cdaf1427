/*
 * Byte-backed scene object categories; Others is 0 and the default.
 */
namespace AlbeDor.CommonEntities.Enums;

public enum SceneEntityCategories : byte
{
	Others,
	Buildings,
	Interior,
	Technics,
	Infrastructure,
	Vegetation
}
