/*
 * Glass finishes; each Description holds the name of a UiStrings member via nameof, not display
 * text.
 */
using AlbeDor.UI.Strings;
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums;

public enum GlassTypes : byte
{
	[Description(nameof(UiStrings.Clear))]
	Clear,
	[Description(nameof(UiStrings.Matte))]
	Matte,
	[Description(nameof(UiStrings.Frosted))]
	Frosted
}
