using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

/// <summary>
/// Sets the data direction flag on every given lamp to one value.
/// </summary>
public class ChangeLampDataReverse : IAppCommand
{
    private readonly List<LCAddressLamp> _addressLamps;
    private readonly bool _newValue;

    public ChangeLampDataReverse(List<LCAddressLamp> addressLamps, bool newValue)
    {
        DisplayName = Resources.Cmd_ChangeReverse;
        _addressLamps = addressLamps;
        _newValue = newValue;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        foreach (var addressLamp in _addressLamps)
            addressLamp.IsReverse = _newValue;
    }

    public void Undo()
    {
        // Undo writes the negation of the new value rather than each lamp's own earlier value, so
        // lamps that already held the new value end up flipped.
        foreach (var addressLamp in _addressLamps)
            addressLamp.IsReverse = !_newValue;
    }
}
