/*
 * Undoable command that sets the reverse flag of several address lamps to one value and puts back
 * each lamp's previous flag on undo.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeLampDataReverse : IAppCommand
{
    private readonly List<LCAddressLamp> _addressLamps;
    private readonly bool _newValue;
    private readonly List<bool> _oldValues = new();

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
        // Old values are gathered here rather than at construction, and the list is cleared first
        // so a repeated Execute records a fresh set instead of appending a second one. Undo pairs
        // each stored value with a lamp by index.
        _oldValues.Clear();
        foreach (var addressLamp in _addressLamps)
        {
            _oldValues.Add(addressLamp.IsReverse);
            addressLamp.IsReverse = _newValue;
        }
    }

    public void Undo()
    {
        // Undo restores each lamp's own value from before Execute.
        for (var i = 0; i < _oldValues.Count; i++)
            _addressLamps[i].IsReverse = _oldValues[i];
    }
}
