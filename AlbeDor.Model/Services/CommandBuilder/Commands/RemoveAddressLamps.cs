/*
 * Removes a set of address lamps through the addressing manager and detaches them from the lamps
 * linked to them, and Undo restores both. Each dictionary entry pairs an address lamp with the
 * lamp whose AddressData Undo sets back to it, or null when no lamp is linked.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class RemoveAddressLamps : IAppCommand
    {
        #region Fields & Properties & Constructors

        private readonly IAddressingManager _manager;
        private readonly Dictionary<LCAddressLamp, LCLamp?> _addressLamps;

        public RemoveAddressLamps(IAddressingManager manager,
            Dictionary<LCAddressLamp, LCLamp?> addressLamps)
        {
            // An empty dictionary is rejected the same way as null, with ArgumentNullException.
            if (addressLamps == null || !addressLamps.Any())
            {
                throw new ArgumentNullException("RemoveAddressLamps. ObjectsToRemove is not correct");
            }

            DisplayName = Resources.Cmd_RemoveAddressLamp;
            _manager = manager ?? throw new ArgumentNullException(nameof(manager));
            _addressLamps = addressLamps;
        }

        #endregion

        #region IAppCommand

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            foreach (var (addressLamp, lamp) in _addressLamps)
            {
                // Links are cleared before the manager removes the keys. A null value is skipped,
                // but its key is still removed.
                if (lamp != null)
                {
                    lamp.AddressData = null;
                }
            }

            _manager.RemoveObjects(_addressLamps.Keys.ToArray());
        }

        public void Undo()
        {
            foreach (var (addressLamp, lamp) in _addressLamps)
            {
                if (lamp != null)
                {
                    // Undo runs in the opposite order: links are restored first, then the address
                    // lamps are added back.
                    lamp.AddressData = addressLamp;
                }
            }

            _manager.AddObjects(_addressLamps.Keys.ToArray());
        }

        #endregion
    }
}
