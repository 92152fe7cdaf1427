/*
 * Log levels with gapped values: Trace 0, Info 2, Error 4, Disabled 6.
 */
namespace AlbeDor.CommonEntities.Enums;

public enum LogLevelEnum
{
	Error = 4,
	Trace = 0,
	Disabled = 6,
	Info = 2,
}
