/*
 * Undoable command that sets one brightness value on a set of lamps through the colors map and
 * gives each lamp back its own earlier brightness on undo. Earlier values are read once, at
 * construction, so Undo returns to the state seen when the command was built.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeLampBrightness : IAppCommand, IGroupable
{
    private readonly IColorsMap _colorsMap;
    private readonly LCLamp[] _lamps;
    private readonly Dictionary<LCLamp, float> _oldBrightness;
    private float _newBrightness;

    public ChangeLampBrightness(float newBrightness, IColorsMap colorsMap, params LCLamp[] lamps)
    {
        DisplayName = Resources.Cmd_ChangeLampBrightness;
        _colorsMap = colorsMap;
        _lamps = lamps;
        _newBrightness = newBrightness;
        // ToDictionary throws on a repeated lamp, so the params array must hold each lamp only
        // once.
        _oldBrightness = lamps.ToDictionary(x => x, x => x.Brightness);
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _colorsMap.SetBrightnessToLamp(_lamps.ToDictionary(x => x, x => _newBrightness));
    }

    public void Undo()
    {
        _colorsMap.SetBrightnessToLamp(_oldBrightness);
    }

    public bool CanGroupWithPrevious(IAppCommand command)
    {
        // SequenceEqual compares position by position, so the same lamps in another order do not
        // group.
        if (command is ChangeLampBrightness c)
            return c._lamps.SequenceEqual(_lamps);
        return false;
    }

    public void GroupWithPrevious(IAppCommand command)
    {
        if (command is not ChangeLampBrightness c) return;
        // Only the new value is taken over from the other command, so this command's
        // old-brightness snapshot is kept.
        _newBrightness = c._newBrightness;
    }
}
