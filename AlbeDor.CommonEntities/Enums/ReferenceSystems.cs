/*
 * Reference frames World, Parent and Local, 0 to 2; each Description holds the name of a UiStrings
 * member via nameof.
 */
using AlbeDor.UI.Strings;
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums;

public enum ReferenceSystems : byte
{
	[Description(nameof(UiStrings.ReferenceSystem_World))]
	World,
	[Description(nameof(UiStrings.ReferenceSystem_Parent))]
	Parent,
	[Description(nameof(UiStrings.ReferenceSystem_Local))]
	Local
}
