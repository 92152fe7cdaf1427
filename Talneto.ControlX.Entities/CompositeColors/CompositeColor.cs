namespace Talneto.ControlX.Entities.CompositeColors;

/// <summary>
/// Colour of one pixel: red, green, blue, amber and white channels, 0–255 each. A struct, so an
/// array of colours is a frame buffer that the extension methods change in place.
/// </summary>
public struct CompositeColor : IEquatable<CompositeColor>
{
    public byte Red { get; set; }
    public byte Green { get; set; }
    public byte Blue { get; set; }
    public byte Amber { get; set; }
    public byte White { get; set; }

    public CompositeColor(byte red, byte green, byte blue, byte amber = 0, byte white = 0)
    {
        Red = red;
        Green = green;
        Blue = blue;
        Amber = amber;
        White = white;
    }

    public static CompositeColor BlackColor => new(0, 0, 0);
    public static CompositeColor RedColor => new(255, 0, 0);
    public static CompositeColor BlueColor => new(0, 0, 255);
    public static CompositeColor MagentaColor => new(255, 0, 255);

    /// <summary>
    /// Writes into result the colour at t between a (t 0) and b (t 1).
    /// </summary>
    public static void Lerp(ref CompositeColor result, CompositeColor a, CompositeColor b, float t)
    {
        result.Red = LerpChannel(a.Red, b.Red, t);
        result.Green = LerpChannel(a.Green, b.Green, t);
        result.Blue = LerpChannel(a.Blue, b.Blue, t);
        result.Amber = LerpChannel(a.Amber, b.Amber, t);
        result.White = LerpChannel(a.White, b.White, t);
    }

    public static CompositeColor Lerp(CompositeColor a, CompositeColor b, float t)
    {
        CompositeColor result = default;
        Lerp(ref result, a, b, t);
        return result;
    }

    private static byte LerpChannel(byte a, byte b, float t)
    {
        return ToByte(a + (b - a) * t);
    }

    private static byte ToByte(float value)
    {
        return (byte)Math.Clamp(value, 0f, 255f);
    }

    /// <summary>
    /// Scales every channel, clamped to 0–255: a level of 0.5 halves the colour.
    /// </summary>
    public static CompositeColor operator *(CompositeColor color, float level)
    {
        return new CompositeColor(
            ToByte(color.Red * level),
            ToByte(color.Green * level),
            ToByte(color.Blue * level),
            ToByte(color.Amber * level),
            ToByte(color.White * level));
    }

    public static bool operator ==(CompositeColor left, CompositeColor right) => left.Equals(right);

    public static bool operator !=(CompositeColor left, CompositeColor right) => !left.Equals(right);

    public bool Equals(CompositeColor other)
    {
        return Red == other.Red && Green == other.Green && Blue == other.Blue && Amber == other.Amber && White == other.White;
    }

    public override bool Equals(object? obj) => obj is CompositeColor other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Red, Green, Blue, Amber, White);
}
