namespace Talneto.ControlX.Entities.CompositeColors;

/// <summary>
/// All methods change the colour in place through ref. The byte casts truncate toward zero and do
/// not clamp.
/// </summary>
public static class CompositeColorExtensions
{
    /// <summary>
    /// Lerp between 2 colors with rel [0-1]
    /// </summary>
    /// <param name="c1">from</param>
    /// <param name="c2">to</param>
    /// <param name="rel">from 0 to 1</param>
    public static void Lerp(this ref CompositeColor c1, ref CompositeColor c2, float rel)
    {
        // rel 0 keeps c1 and rel 1 gives c2. Example: Red 200 → 100 at rel 0.25 gives 200 - 25 =
        // 175. A rel outside 0–1 leaves the 0–255 range.
        c1.Red = (byte)(c1.Red - rel * (c1.Red - c2.Red));
        c1.Green = (byte)(c1.Green - rel * (c1.Green - c2.Green));
        c1.Blue = (byte)(c1.Blue - rel * (c1.Blue - c2.Blue));
        c1.Amber = (byte)(c1.Amber - rel * (c1.Amber - c2.Amber));
        c1.White = (byte)(c1.White - rel * (c1.White - c2.White));
    }

    /// <summary>
    /// Lerp to black color with rel [0-1]
    /// </summary>
    /// <param name="c1">from</param>
    /// <param name="rel">from 0 to 1</param>
    public static void LerpToBlack(this ref CompositeColor c1, float rel)
    {
        // Example: 255 at rel 0.5 gives 127.5, truncated to 127.
        c1.Red = (byte)(c1.Red - rel * c1.Red);
        c1.Green = (byte)(c1.Green - rel * c1.Green);
        c1.Blue = (byte)(c1.Blue - rel * c1.Blue);
        c1.Amber = (byte)(c1.Amber - rel * c1.Amber);
        c1.White = (byte)(c1.White - rel * c1.White);
    }

    /// <summary>
    /// Lerp from black color with rel [0-1]
    /// </summary>
    /// <param name="c1">from</param>
    /// <param name="rel">from 0 to 1</param>
    public static void LerpFromBlack(this ref CompositeColor c1, float rel)
    {
        // Scales the current value, so rel 0 is black and rel 1 leaves the colour unchanged.
        c1.Red = (byte)(rel * c1.Red);
        c1.Green = (byte)(rel * c1.Green);
        c1.Blue = (byte)(rel * c1.Blue);
        c1.Amber = (byte)(rel * c1.Amber);
        c1.White = (byte)(rel * c1.White);
    }

    /// <summary>
    /// Multiply channels with number
    /// </summary>
    public static void Multiply(this ref CompositeColor c1, float multiplier)
    {
        // A multiplier above 1 can push channels past 255 with no clamping.
        c1.Red = (byte)(c1.Red * multiplier);
        c1.Green = (byte)(c1.Green * multiplier);
        c1.Blue = (byte)(c1.Blue * multiplier);
        c1.Amber = (byte)(c1.Amber * multiplier);
        c1.White = (byte)(c1.White * multiplier);
    }
}
