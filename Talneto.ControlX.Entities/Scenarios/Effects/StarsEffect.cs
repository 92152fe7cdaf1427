namespace Talneto.ControlX.Entities.Scenarios.Effects;

using System;
using System.Collections.Generic;
using Utils;
using CompositeColors;

/// <summary>
/// Stars light up on the Background. Every pixel lives through cycles of LifeTime seconds,
/// each pixel from its own starting point; in a cycle it is a star with a chance of Filling
/// percent. A star takes a colour of ColorStack, or with IsColorMix a blend of two of them, and
/// with Modulation it swells and fades over its cycle instead of staying on. The choices hang on
/// the effect, the pixel and the cycle only, so a tick always gives the same picture.
/// </summary>
public class StarsEffect : Effect
{
    private const int MS_IN_SEC = 1000;

    public CompositeColor Background { get; set; }

    public List<CompositeColor> ColorStack { get; set; }

    public int Filling { get; set; }

    public int LifeTime { get; set; }

    public bool Modulation { get; set; }

    public bool IsColorMix { get; set; }

    public StarsEffect()
    {
        Background = CompositeColor.BlackColor;
        ColorStack = [];
        Filling = 10;
        LifeTime = 1;
    }

    protected override bool DoGetFrame(long tick, out ScenarioFrame frame, float riseOrFadeLevel)
    {
        frame = GetScenarioFrame();
        if (frame is null)
            return false;

        long life = Math.Max(LifeTime, 1) * MS_IN_SEC;
        var level = GetLevelByRiseAndFade(tick) * riseOrFadeLevel;

        foreach (var p in Raster.Projection)
        {
            var i = 0;
            var colors = frame.ColorsByLamp[p.Key].AsSpan();
            foreach (var point in p.Value)
            {
                var pixel = (p.Key << 12) ^ i;
                var t = tick + LCRandom.Hash(Id, pixel, -1) % life;
                var cycle = t / life;
                var color = Background;
                if (ColorStack.Count > 0 && LCRandom.Hash(Id, pixel, cycle) % 100 < Filling)
                {
                    var envelope = Modulation ? MathF.Sin(MathF.PI * (t % life) / life) : 1f;
                    CompositeColor.Lerp(ref color, Background, GetStarColor(pixel, cycle), envelope);
                }
                if (!LCMath.NearEqual(level, 1f))
                    color.Multiply(level);
                colors[i++] = color;
            }
        }

        return true;
    }

    private CompositeColor GetStarColor(int pixel, long cycle)
    {
        var hash = LCRandom.Hash(pixel, Id, cycle);
        var count = (uint)ColorStack.Count;
        var first = ColorStack[(int)(hash % count)];
        if (!IsColorMix)
            return first;

        var second = ColorStack[(int)((hash >> 8) % count)];
        return CompositeColor.Lerp(first, second, (hash >> 24) / 255f);
    }
}
