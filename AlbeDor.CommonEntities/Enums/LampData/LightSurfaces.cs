/*
 * Light surface kinds; only Point, Line and Tube have Descriptions with UiStrings names, and the
 * four after them have none.
 */
using AlbeDor.UI.Strings;
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums.LampData
{
    public enum LightSurfaces : byte
    {
	    [Description(nameof(UiStrings.Point))]
	    Point,
	    [Description(nameof(UiStrings.Line))]
	    Line,
	    [Description(nameof(UiStrings.Tube))]
	    Tube,
	    Emitter,
	    Reflector,
	    Side,
	    UnderObjectOnly,
    }
}
