/*
 * Which light zones are visible: hidden, only the selected ones, or all.
 */
using AlbeDor.UI.Strings;
using System.ComponentModel;

namespace AlbeDor.Model.Enums
{
    public enum LightZoneVisibility
	{
        [Description("LightZoneVisibility_Hide")]
        Hide,

        [Description("LightZoneVisibility_Selected")]
        Selected,

        [Description("LightZoneVisibility_All")]
        All
    }
}
