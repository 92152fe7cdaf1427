/*
 * Adds a new addressing device under the current selection as one undoable history step. Execute
 * draws a fresh id, works out the parent id and asks the interaction service for the device
 * settings. It then hands these to GetArtNetOrIlcsDevices, which builds the device together with
 * its ports. The resulting list, device first, is recorded through HistoryCommandBuilder, and its
 * first entry becomes the selected address device.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.Services;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    class AddAddressDeviceCmd : CustomCommand
    {
        private readonly IAddressingManager _addressingManager;
        private readonly IInteractionService _interactionService;

        public AddAddressDeviceCmd(IAddressingManager addressingManager, IInteractionService interactionService)
        {
            _addressingManager = addressingManager;
            _interactionService = interactionService;
        }

        public override void Execute(object parameter)
        {
            var selectedObject = parameter as LCAddressObject;

            int id = _addressingManager.GetNewCurrentId();
            // A selected device puts the new one beside it, under the same parent. Any other
            // selected object becomes the parent itself. With nothing selected, the parent id
            // stays 0.
            int parentId = 0;
            if (selectedObject != null)
            {
                parentId = selectedObject is LCAddressDevice ? selectedObject.ParentId : selectedObject.Id;
            }

            AddAddressDeviceVM addAddressDeviceVM = _interactionService.ShowAddAddressDevice();

            // A null result means the dialog was dismissed, so nothing is built or recorded.
            if (addAddressDeviceVM == null)
            {
                return;
            }

            List<LCAddressObject> newDevices = new List<LCAddressObject>();
            // Only ArtNet produces devices here. For any other protocol the list stays empty, and
            // the check below returns without adding a history entry.
            switch (addAddressDeviceVM.ProtocolType)
            {
                case Model.Enums.ProtocolType.ArtNet:
                    {
                        newDevices = GetArtNetOrIlcsDevices(addAddressDeviceVM, id, parentId);
                        break;
                    }
            }

            if (newDevices.Count == 0) return;

            HistoryCommandBuilder.Current.AddAddressingObjects(newDevices, Resources.Cmd_AddAddressDevice);
            // FirstOrDefault picks the device, because GetArtNetOrIlcsDevices adds it to the list
            // before its ports.
            _addressingManager.SelectedAddressDevices = new List<LCAddressObject> { newDevices.FirstOrDefault() };
        }

        /// <summary>
        /// Builds the device and its ports, each with an id from the manager. Returns an empty list
        /// for any protocol the switch does not handle.
        /// </summary>
        private List<LCAddressObject> GetArtNetOrIlcsDevices(AddAddressDeviceVM deviceParams, int id, int parentId)
        {
            var newAddressObjects = new List<LCAddressObject>();
            // Port numbers start at 1 unless an ArtNet device is set to begin from zero. With
            // PortsCount 4 the ports are numbered 1..4, or 0..3 when BeginFromZero is set.
            int portShift = 1;
            if (deviceParams.ProtocolType == Model.Enums.ProtocolType.ArtNet && deviceParams.BeginFromZero)
            {
                portShift = 0;
            }

            List<LCAddressDevicePort> ports = new List<LCAddressDevicePort>();
            for (int i = 0; i < deviceParams.PortsCount; i++)
            {
                // Each port is given the device id, its port number and the DMX size, plus an id
                // of its own from the manager.
                ports.Add(new LCAddressDevicePort(id, i + portShift, deviceParams.DmxSize) { Id = _addressingManager.GetNewCurrentId() });
            }

            LCAddressObject device = null;
            switch (deviceParams.ProtocolType)
            {
                case Model.Enums.ProtocolType.ArtNet:
                    {
                        device = new LCArtNetAddressDevice(id, parentId, ports)
                        {
                            IpAddress = deviceParams.IpAddress
                        };
                        break;
                    }
                default:
                    {
                        return newAddressObjects;
                    }
            }

            // The manager makes the name from the "Device" base and the parent id.
            device.Name = _addressingManager.GetNewName("Device", parentId);
            newAddressObjects.Add(device);
            newAddressObjects.AddRange(ports);

            return newAddressObjects;
        }
    }
}
