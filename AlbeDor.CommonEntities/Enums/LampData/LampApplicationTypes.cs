/*
 * Indoor (0) or outdoor (1) use, each with a literal Description key.
 */
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums.LampData;

public enum LampApplicationTypes
{
	[Description("Indoor")]
	Indoor,

	[Description("Outdoor")]
	Outdoor
}
