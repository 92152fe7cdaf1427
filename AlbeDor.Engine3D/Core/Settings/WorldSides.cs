/*
 * Eight compass directions whose values are angles in degrees, stepping 45 from North through West
 * and South. East is therefore 270 rather than 90, and the descriptions hold lookup keys rather
 * than display text.
 */
using System.ComponentModel;

namespace AlbeDor.Engine3D.Core.Settings;

#nullable enable

public enum WorldSides
{
        [Description("WorldSides_North")]
        North = 0,

        [Description("WorldSides_Northwest")]
        Northwest = 45,

        [Description("WorldSides_West")]
        West = 90,

        [Description("WorldSides_Southwest")]
        Southwest = 135,

        [Description("WorldSides_South")]
        South = 180,

        [Description("WorldSides_Southeast")]
        Southeast = 225,

        [Description("WorldSides_East")]
        East = 270,

        [Description("WorldSides_Northeast")]
        Northeast = 315,
}
