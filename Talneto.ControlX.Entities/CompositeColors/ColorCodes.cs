namespace Talneto.ControlX.Entities.CompositeColors;

/// <summary>
/// Colour channel of a lamp, in the order of its DMX channels (Lamp.ColorCodes). The three whites
/// all take the White value of a CompositeColor.
/// </summary>
public enum ColorCodes
{
    Red = 0,
    Green = 1,
    Blue = 2,
    Amber = 3,
    White = 4,
    WarmWhite = 5,
    ColdWhite = 6,
}
