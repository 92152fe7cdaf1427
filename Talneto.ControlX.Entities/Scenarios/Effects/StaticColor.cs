using Talneto.ControlX.Entities.CompositeColors;

namespace Talneto.ControlX.Entities.Scenarios.Effects;

/// <summary>
/// One colour on every lamp of the raster.
/// </summary>
public class StaticColor : Effect
{
    private CompositeColor _backgroundColor;

    public CompositeColor BackgroundColor
    {
        get { return _backgroundColor; }
        set
        {
            if (_backgroundColor != value)
            {
                _backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }
    }

    protected override bool DoGetFrame(long tick, out ScenarioFrame frame, float riseOrFadeLevel)
    {
        frame = GetScenarioFrame();
        if (frame == null)
        {
            return false;
        }

        // The colour is scaled by its own rise and fade and by the level passed down the tree.
        float level = GetLevelByRiseAndFade(tick) * riseOrFadeLevel;
        frame.FillByColor(BackgroundColor * level);
        return true;
    }
}
