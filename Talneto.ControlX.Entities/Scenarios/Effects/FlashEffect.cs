using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Utils;

namespace Talneto.ControlX.Entities.Scenarios.Effects;

/// <summary>
/// Flashes CompColor over BackgroundColor once per period: the colour rises from the background
/// over CyclicRiseTime and falls back over CyclicFadeTime. With IsRandomColor each flash takes a
/// new random colour.
/// </summary>
public class FlashEffect : BaseCyclicEffect
{
    private CompositeColor _randomColor;
    private long _randomColorPeriod = -1;

    public CompositeColor BackgroundColor { get; set; }

    public CompositeColor CompColor { get; set; }

    public bool IsRandomColor { get; set; }

    public FlashEffect()
    {
        CompColor = CompositeColor.RedColor;
        BackgroundColor = CompositeColor.BlackColor;
    }

    protected override bool DoGetFrame(long tick, out ScenarioFrame frame, float riseOrFadeLevel)
    {
        frame = GetScenarioFrame();
        if (frame is null)
            return false;

        var flashColor = IsRandomColor ? GetRandomColor(tick) : CompColor;
        var color = CompositeColor.Lerp(BackgroundColor, flashColor, GetCycleRiseOrFadeLevel(tick));
        var level = GetLevelByRiseAndFade(tick) * riseOrFadeLevel;
        if (!LCMath.NearEqual(level, 1f))
            color = color * level;
        frame.FillByColor(color);
        return true;
    }

    private CompositeColor GetRandomColor(long tick)
    {
        // A new colour is drawn when playback enters another period, so one flash keeps one colour.
        var period = Period > 0 ? tick / Period : 0;
        if (period != _randomColorPeriod)
        {
            _randomColorPeriod = period;
            _randomColor = new(
                LCRandom.RandomNextByte(),
                LCRandom.RandomNextByte(),
                LCRandom.RandomNextByte());
        }
        return _randomColor;
    }
}
