/*
 * Each member's underlying value is the number in its name, so (int)DmxSizeTypes.Dmx2048 is 2048.
 */
using System.ComponentModel;

namespace AlbeDor.Model.Enums
{
    public enum DmxSizeTypes
    {
        [Description("Dmx512")]
        Dmx512 = 512,

        [Description("Dmx1024")]
        Dmx1024 = 1024,

        [Description("Dmx2048")]
        Dmx2048 = 2048,

        [Description("Dmx4096")]
        Dmx4096 = 4096
    }
}
