/*
 * Creates a new device group and records it as an undoable addition, then selects it. The group
 * nests inside the group given as the command parameter; for any other parameter its parent id is
 * 0.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.Commands
{
    class AddDeviceGroupCmd : CustomCommand
    {
        private readonly IAddressingManager _addressingManager;

        public AddDeviceGroupCmd(IAddressingManager addressingManager)
        {
            _addressingManager = addressingManager;
        }

        public override void Execute(object parameter)
        {
            var parentGroup = parameter as LCAddressDeviceGroup;
            int parent = parentGroup != null ? parentGroup.Id : 0;

            var newAddressObject = new LCAddressDeviceGroup(parent) { Id = _addressingManager.GetNewCurrentId() };
            // Naming uses the "Device_group" base together with the new group's own ParentId.
            newAddressObject.Name = _addressingManager.GetNewName("Device_group", newAddressObject.ParentId);

            HistoryCommandBuilder.Current.AddAddressingObjects(
                new LCAddressDeviceGroup[] { newAddressObject },
                Resources.Cmd_AddDeviceGroup);
            _addressingManager.SelectedAddressDevices = new List<LCAddressObject> { newAddressObject };
        }
    }
}
