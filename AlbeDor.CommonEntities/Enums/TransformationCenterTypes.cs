/*
 * Transformation centre choice, stored as an int: CenterPivot (0) or CenterSelection (1).
 */
namespace AlbeDor.CommonEntities.Enums;

public enum TransformationCenterTypes
{
	CenterPivot,
	CenterSelection
}
