namespace Talneto.ControlX.Entities.Scenarios.Effects.Enums;

/// <summary>
/// Shape of an effect's active area. Fill draws the first six; a gradient runs its colours around
/// the centre (ByBox), along the angle (ByAngle) or by the distance from the centre line at the
/// angle (ByDistance).
/// </summary>
public enum FillStyles
{
    OneSide,
    TwoSides,
    Rect,
    Rhombus,
    Circle,
    Fan,
    ByBox,
    ByAngle,
    ByDistance
}
