/*
 * Lamp technology kinds, stored as an int. Each Description is a literal key that mostly matches
 * the member name, though LED and OLED use Led and Oled.
 */
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums.LampData
{
	public enum LampKinds
	{
        [Description("Led")]
        LED,

		[Description("Oled")]
        OLED,

		[Description("Luminescent")]
        Luminescent,

		[Description("Incandescent")]
        Incandescent,

		[Description("Halogen")]
        Halogen,

		[Description("MetalHalide")]
        MetalHalide,

		[Description("Sodium")]
        Sodium,

		[Description("Mercury")]
        Mercury,

		[Description("Projector")]
        Projector
    }
}
