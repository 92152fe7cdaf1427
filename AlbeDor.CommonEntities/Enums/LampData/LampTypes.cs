namespace AlbeDor.CommonEntities.Enums.LampData;

/// <summary>
/// <para>Основные типы светильников</para>
/// <para>Point - точечный</para>
/// <para>Tube - линейный</para>
/// <para>Dot - точка света по контуру</para>
/// <para>Spot - наклонный точечный прожектор</para> 
/// </summary>
public enum LampTypes : byte
{
	/// <summary>
	/// Sphere, Lahta and Linear (4 to 6) follow the four summarised types.
	/// </summary>
	Point,
	Tube,
	Dot,
	Spot,
	Sphere,
	Lahta,
	Linear
}
