/*
 * Lamp control interface kinds, stored as an int, from None (0) to Wireless (7).
 */
namespace AlbeDor.CommonEntities.Enums.LampData;

public enum ControlTypes
{
	None,

	PWM,

	Analog1_10v,

	DMX,

	RDM,

	DALI,

	PLC,

	Wireless
}
