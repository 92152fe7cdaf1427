/*
 * Undoable command that removes address universes and detaches the device ports that referred to
 * them. At construction it asks the addressing manager for every LCAddressDevicePort whose
 * Universe is one of the given universes, and records each port with its universe. Execute clears
 * those port references and then removes the universes. Undo restores the references and adds the
 * universes back.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class RemoveUniverses : IAppCommand
    {
        private readonly IAddressingManager _manager;
        private List<LCAddressUniverse> _universes;
        private readonly Dictionary<LCAddressDevicePort, LCAddressUniverse> _portUniverseMap;

        public RemoveUniverses(IAddressingManager manager, List<LCAddressUniverse> universes)
        {
            // A null or empty list is rejected with ArgumentNullException.
            if (universes == null || !universes.Any())
            {
                throw new ArgumentNullException("RemoveAddressLamps. ObjectsToRemove is not correct");
            }

            DisplayName = Resources.Cmd_RemoveAddressLamp;
            _manager = manager ?? throw new ArgumentNullException(nameof(manager));
            _universes = universes;
            _portUniverseMap = new Dictionary<LCAddressDevicePort, LCAddressUniverse>();
            foreach (var universe in universes) 
            {   
                // Ports are matched when the command is built, so a port pointed at one of these
                // universes later is not in the map.
                var currentPorts=_manager.GetPrimitives<LCAddressDevicePort>(x => x.Universe == universe).ToList();
                foreach (var port in currentPorts)
                {
                    // Dictionary.Add throws ArgumentException on a repeated key. If the same
                    // universe appears twice in the list, its ports are found twice and
                    // construction fails.
                    _portUniverseMap.Add(port, universe);
                }
            }
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            foreach (var kvp in _portUniverseMap) 
            {
               // Ports are cleared before the universes are removed, so no recorded port still
               // refers to a removed universe afterwards.
               kvp.Key.Universe=null;
            }
            _manager.RemoveObjects(_universes.ToArray());
        }

        public void Undo()
        {
            // Each port gets back the exact universe it had at construction, and only then are the
            // universes re-added to the manager.
            foreach (var kvp in _portUniverseMap)
            {
                kvp.Key.Universe = kvp.Value;
            }
            _manager.AddObjects(_universes.ToArray());
        }
    }
}
