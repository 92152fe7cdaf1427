/*
 * Undoable change of a device port's DMX size that keeps the size read at construction and
 * restores it on undo.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangePortDmxSize : IAppCommand
{
    private readonly LCAddressDevicePort _port;
    private readonly DmxSizeTypes _newDmxSize;
    private readonly DmxSizeTypes _oldDmxSize;

    public ChangePortDmxSize(LCAddressDevicePort port, DmxSizeTypes dmxSize)
    {
        DisplayName = Resources.Cmd_ChangeDmxSize;
        _port = port;
        _newDmxSize = dmxSize;
        // The old size is read at construction, so the command must be built while the port still
        // has its previous size.
        _oldDmxSize = port.DmxSize;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _port.DmxSize = _newDmxSize;
    }

    public void Undo()
    {
        _port.DmxSize = _oldDmxSize;
    }
}
