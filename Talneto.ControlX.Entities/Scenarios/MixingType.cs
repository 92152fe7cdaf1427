namespace Talneto.ControlX.Entities.Scenarios;

/// <summary>
/// How a unit blends a track onto the tracks below it (Unit.TrackMixings), in the order of the
/// editor's Mixing.
/// </summary>
public enum MixingType
{
    Normal,
    Dissolve,
    Darken,
    Multiply,
    Lighten,
    LastReceived
}
