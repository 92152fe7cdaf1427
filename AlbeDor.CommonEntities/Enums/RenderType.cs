/*
 * Byte-backed render categories, None 0 to Markers 12, covering plain, transformed and transparent
 * variants.
 */
namespace AlbeDor.CommonEntities.Enums;

public enum RenderType : byte
{
	None,
	SceneObject,
	EquipmentHousing,
	LumSurface,
	TransformedSceneObject,
	TransformedEquipmentHousing,
	TransformedLumSurface,
	TransparentSceneObject,
	VclObject,
	TransparentTransformed,
	Errors,
	Lines,
	Markers,
}
