namespace Talneto.ControlX.Entities.Scenarios.Effects.Enums;

/// <summary>
/// Inward or outward movement of an effect; Random is resolved once when it is assigned.
/// </summary>
public enum InOutDirection
{
    In,
    Out,
    Random
}
