/*
 * Each value has a Description that names a UiStrings member through nameof; SurfaceMounted is 0
 * and the default.
 */
using AlbeDor.UI.Strings;
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums.LampData;

// тип монтажа светильника 
public enum MountingTypes
{
	[Description(nameof(UiStrings.SurfaceMounted))]
	SurfaceMounted,
	[Description(nameof(UiStrings.Recessed))]
	Recessed,
	[Description(nameof(UiStrings.Pendant))]
	Pendant,
	[Description(nameof(UiStrings.Ground))]
	Ground,
}
