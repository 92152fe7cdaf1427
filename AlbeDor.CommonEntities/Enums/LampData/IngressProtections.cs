/*
 * Ingress protection ratings as named values, numbered by position, with IP20 as 0.
 */
namespace AlbeDor.CommonEntities.Enums.LampData;

public enum IngressProtections
{
	IP20,

	IP40,

	IP44,

	IP54,

	IP60,

	IP65,

	IP66,

	IP67,

	IP68
}
