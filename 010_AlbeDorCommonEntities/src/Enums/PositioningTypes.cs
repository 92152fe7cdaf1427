namespace AlbeDor.CommonEntities.Enums;

/// <summary>
/// Positioning is 0 and therefore the default.
/// </summary>
public enum PositioningTypes : byte
{
	Positioning,
	Magnification,
	Relative = Positioning,
	Top = Positioning,
	View = Positioning,
	Solid = Positioning,
	Sector = Positioning,
	LightingEntity = Positioning,
	FixedDistanceFromWall = Positioning,
	FixedIntervalBetweenBorders = Magnification,
	ToRight = Magnification,
}
