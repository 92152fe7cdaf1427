/*
 * Adds a DMX universe after the user fills in a dialog, which is prefilled with the manager's next
 * universe and the Dmx512 size. The new universe gets a fresh id, the chosen size and a "Universe"
 * name scoped to its parent. It is added through one captioned history call and then becomes the
 * only selected universe object.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.Services;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Commands
{
    class AddUniverseObjectCmd : CustomCommand
    {
        private readonly IAddressingManager _addressingManager;
        private readonly IInteractionService _interactionService;

        public AddUniverseObjectCmd(IAddressingManager addressingManager, IInteractionService interactionService)
        {
            _addressingManager = addressingManager;
            _interactionService = interactionService;
        }

        public override void Execute(object parameter)
        {
            LCAddressObject addressObject = parameter as LCAddressObject;
            int parentId = 0;
            if (addressObject != null)
            {
                // When a universe is passed, the new one goes under that universe's parent as a
                // sibling. Any other address object becomes the parent itself, and a null or
                // non-address parameter gives parent id 0.
                parentId = addressObject is LCAddressUniverse ? addressObject.ParentId : addressObject.Id;
            }

            AddUniverse(parentId);
        }

        private void AddUniverse(int parentId)
        {
            AddUniverseVM parameters = _interactionService.ShowAddUniverseDialog(_addressingManager, _addressingManager.GetNextUniverse(), DmxSizeTypes.Dmx512);
            // Nothing is added when the dialog returns null or when the chosen UId already exists.
            if (parameters == null || _addressingManager.UniverseUidExists(parameters.UId)) return;

            var group = new LCAddressUniverse(parentId, parameters.UId)
            {
                Id = _addressingManager.GetNewCurrentId(),
                DmxSize = parameters.DmxSize,
            };
            group.Name = _addressingManager.GetNewName("Universe", group.ParentId);

            HistoryCommandBuilder.Current.AddAddressingObjects(new[] { group }, Resources.Cmd_AddUniverse);

            _addressingManager.SelectedUniverseObjects = [group];
        }
    }
}
