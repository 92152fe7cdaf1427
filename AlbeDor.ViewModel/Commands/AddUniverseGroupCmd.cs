/*
 * Creates a universe group under the group passed as the parameter. When the parameter is null or
 * not a group, the new group goes to the top level with parent id 0. It gets a fresh id and a
 * "Universe_group" name scoped to its parent, and it is added through one captioned history call.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands
{
    class AddUniverseGroupCmd : CustomCommand
    {
        private readonly IAddressingManager _addressingManager;

        public AddUniverseGroupCmd(IAddressingManager addressingManager)
        {
            _addressingManager = addressingManager;

        }

        public override void Execute(object parameter)
        {
            AddUniverseGroup(parameter as LCAddressUniverseGroup);
        }

        private void AddUniverseGroup(LCAddressUniverseGroup parent)
        {
            var group = new LCAddressUniverseGroup(parent?.Id ?? 0)
            {
                Id = _addressingManager.GetNewCurrentId(),
            };
            group.Name = _addressingManager.GetNewName("Universe_group", group.ParentId);

            HistoryCommandBuilder.Current.AddAddressingObjects(new[] { group }, Resources.Cmd_AddUniverseGroup);

            // The new group becomes the only selected universe object; this selection is set on
            // the manager directly and is not recorded in history.
            _addressingManager.SelectedUniverseObjects = [group];
        }
    }
}
