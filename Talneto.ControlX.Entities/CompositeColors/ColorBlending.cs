using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Utils;

namespace Talneto.ControlX.Entities.CompositeColors;

/// <summary>
/// Blends the colour of an upper track (b) onto the colour below it (a), as ScenarioFrame.Blend
/// does for every pixel of a unit's tracks.
/// </summary>
public static class ColorBlending
{
    /// <summary>
    /// The mixing type gives the blended colour, and opacity (0–1) how far the result moves from a
    /// towards it. Dissolve takes b whole for a share of the pixels equal to opacity, and
    /// LastReceived always takes b.
    /// </summary>
    public static CompositeColor Blend(CompositeColor a, CompositeColor b, MixingType mixingType, float opacity)
    {
        switch (mixingType)
        {
            case MixingType.Dissolve:
                return LCRandom.RandomNext(100) < opacity * 100 ? b : a;
            case MixingType.Darken:
                return CompositeColor.Lerp(a, Channels(a, b, Math.Min), opacity);
            case MixingType.Multiply:
                return CompositeColor.Lerp(a, Channels(a, b, (x, y) => x * y / 255), opacity);
            case MixingType.Lighten:
                return CompositeColor.Lerp(a, Channels(a, b, Math.Max), opacity);
            case MixingType.LastReceived:
                return b;
            default:
                return CompositeColor.Lerp(a, b, opacity);
        }
    }

    private static CompositeColor Channels(CompositeColor a, CompositeColor b, Func<int, int, int> op)
    {
        return new CompositeColor(
            (byte)op(a.Red, b.Red),
            (byte)op(a.Green, b.Green),
            (byte)op(a.Blue, b.Blue),
            (byte)op(a.Amber, b.Amber),
            (byte)op(a.White, b.White));
    }
}
