namespace AlbeDor.CommonEntities.Enums;

/// <summary>
/// Enumeration para tipo de tension (tension continua o alterna)
/// </summary>
public enum VoltageType
{
	/// <summary>
	/// Tension continua (Corriente continua)
	/// </summary>
	DC,

	/// <summary>
	/// Tension alterna (Corriente alterna)
	/// </summary>
	AC
}
