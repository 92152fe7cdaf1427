/*
 * Converter post-processing presets: none, left-handed conversion, or three real-time targets of
 * rising quality. Each Description holds the name of a UiStrings member via nameof, not the text
 * itself.
 */
using AlbeDor.UI.Strings;
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Settings;

public enum PostConverterPresetTypes
{
	[Description(nameof(UiStrings.PostConverterPresetTypes_None))]
	None,
	[Description(nameof(UiStrings.PostConverterPresetTypes_ConvertToLeftHanded))]
	ConvertToLeftHanded,
	[Description(nameof(UiStrings.PostConverterPresetTypes_TargetRealTimeFast))]
	TargetRealTimeFast,
	[Description(nameof(UiStrings.PostConverterPresetTypes_TargetRealTimeQuality))]
	TargetRealTimeQuality,
	[Description(nameof(UiStrings.PostConverterPresetTypes_TargetRealTimeMaximumQuality))]
	TargetRealTimeMaximumQuality
}
