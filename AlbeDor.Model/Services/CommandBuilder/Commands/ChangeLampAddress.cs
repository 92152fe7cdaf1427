/*
 * Undoable command that assigns addresses to lamps within one address universe. It keeps three
 * parallel lists, with lamp, new address and old address sharing each index. Any later address
 * change in the same universe instance is appended to these lists. The universe raises its changed
 * notification after each pass.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class ChangeLampAddress : IAppCommand, IGroupable
    {
        private readonly LCAddressUniverse _universe;
        private List<LCAddressLamp> _addressLamps;
        private List<int> _newAddresses;
        private List<int> _oldAddresses;

        public ChangeLampAddress(LCAddressUniverse universe, LCAddressLamp addressLamp, int newAddress)
        {
            DisplayName = "Change lamp address";
            _universe = universe;
            _addressLamps = [addressLamp];
            _newAddresses = [newAddress];
            _oldAddresses = [addressLamp.LampAddress];
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            for (int i = 0; i < _addressLamps.Count; i++)
            {
                _addressLamps[i].LampAddress = _newAddresses[i];
            }
            _universe.RaiseUniverseChanged();
        }

        public void Undo()
        {
            // The lists are walked backwards so that a lamp appearing more than once ends up with
            // its earliest old address. For example, lamp L changed from 5 to 7 and then from 7 to
            // 9: Execute writes 7 and then 9, and Undo writes 7 and then 5.
            for (int i = _addressLamps.Count - 1; i >= 0; i--)
            {
                _addressLamps[i].LampAddress = _oldAddresses[i];
            }
            _universe.RaiseUniverseChanged();
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            // Address changes in the same universe merge, whatever lamp they touch.
            return command is ChangeLampAddress cmd && ReferenceEquals(cmd._universe, _universe);
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            var cmd = command as ChangeLampAddress;
            // All three lists grow by the same count, which keeps their indexes aligned.
            _addressLamps.AddRange(cmd._addressLamps);
            _newAddresses.AddRange(cmd._newAddresses);
            _oldAddresses.AddRange(cmd._oldAddresses);
        }
    }
}
