namespace Talneto.ControlX.Entities.Scenarios.Effects.Enums;

/// <summary>
/// Spin direction of an effect; Random is resolved once when it is assigned.
/// </summary>
public enum Rotation
{
    Clockwise,
    CounterClockwise,
    Random
}
