/*
 * Lamp usage places, marked [Flags], with Wall as value 0.
 */
using System;

namespace AlbeDor.CommonEntities.Enums;

[Flags]
public enum LampUsageType
{
	Wall = 0,
	Ground = 1,
	Landscape = 2,
	Water = 3
}
