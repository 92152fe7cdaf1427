/*
 * Lets the user change the identifier of an existing addressing universe through the add-universe
 * dialog. The dialog is reused and prefilled with the universe's current values. Any result is
 * checked against the addressing manager before it is applied.
 */
using System.Collections.Generic;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using NLog;

namespace AlbeDor.ViewModel.Commands;

internal class ChangeUniverseObjectCmd : CustomCommand
{
    private readonly IAddressingManager _addressingManager;
    private readonly IInteractionService _interactionService;

    public ChangeUniverseObjectCmd(IAddressingManager addressingManager, IInteractionService interactionService)
    {
        _addressingManager = addressingManager;
        _interactionService = interactionService;
    }

    public override void Execute(object parameter)
    {
        // Any parameter that is not an LCAddressUniverse is ignored.
        if (parameter is LCAddressUniverse universe)
        {
            // The dialog opens with the universe's current UId and DmxSize. A null result means
            // the user cancelled.
            var dialog = _interactionService.ShowAddUniverseDialog(_addressingManager, universe.UId, universe.DmxSize);

            // The new UId is written back only when it is not already taken by a universe known to
            // the manager. Of the dialog's values, only the UId is applied; DmxSize is left as it
            // was.
            if (dialog != null && !_addressingManager.UniverseUidExists(dialog.UId))
            {
                universe.UId = dialog.UId;
            }
        }
    }

    private void AddUniverse(int parentId)
    {
        var dialog = _interactionService.ShowAddUniverseDialog(_addressingManager, _addressingManager.GetNextUniverse(), DmxSizeTypes.Dmx512);
        if (dialog == null || _addressingManager.UniverseUidExists(dialog.UId)) return;
        var lcAddressUniverse = new LCAddressUniverse(parentId, dialog.UId)
        {
            Id = _addressingManager.GetNewCurrentId(),
            DmxSize = dialog.DmxSize,
        };

        lcAddressUniverse.Name = _addressingManager.GetNewName("Universe", lcAddressUniverse.ParentId);
        HistoryCommandBuilder.Current.AddAddressingObjects(new[] { lcAddressUniverse }, Resources.Cmd_AddUniverse);
        _addressingManager.SelectedUniverseObjects = new List<LCAddressObject>() { lcAddressUniverse };
    }
}
