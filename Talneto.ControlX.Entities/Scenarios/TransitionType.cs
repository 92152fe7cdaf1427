namespace Talneto.ControlX.Entities.Scenarios;

/// <summary>
/// How a track passes from one clip to the next where they overlap: Mixing cross-fades the two,
/// Fading goes through black.
/// </summary>
public enum TransitionType
{
    Mixing,
    Fading
}
