/*
 * Byte-backed manipulation kinds, 24 in all, from None (0) to Text (23); the order sets each
 * value.
 */
namespace AlbeDor.CommonEntities.Enums;

public enum ManipulationTypes : byte
{
	None,
	Translate,
	Rotate,
	ClusterDimension,
	ClusterScale,
	ClusterRadius,
	ClusterAngle,
	AttachToSurface,
	AimingPoint,
	Scale,
	Ruler,
	AxisMove,
	PlaneMove,
	TranslationWithRotation,
	DualRotate,
	UpOperate,
	RoomSizeChange,
	SelectLightRectangle,
	PointEdit,
	Direction,
	NotSelect,
	Floor,
	GabledRoof,
	Text,
}
