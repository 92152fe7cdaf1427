/*
 * Wraps a single settable color code value for a lamp.
 */
namespace Talneto.ControlX.Entities.CompositeColors;

/// <summary>
/// LampColor
/// </summary>
public class LampColor
{
    public ColorCodes ColorCode { get; set; }
}
