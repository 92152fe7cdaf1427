/*
 * Assigns a universe to a device port as one undoable step, and keeps the port's earlier universe
 * so Undo can restore it.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
	public class SetUniverseToPort : IAppCommand
	{
		private readonly LCAddressUniverse _universe;
		private readonly LCAddressUniverse _oldUniverse;
		private readonly LCAddressDevicePort _port;

		public SetUniverseToPort(LCAddressDevicePort port, LCAddressUniverse universe)
		{
			this.DisplayName = Resources.Cmd_SetUniverseToPort;
			_port = port;
			// The old universe is read when the command is built, so Undo restores the value from
			// that moment.
			_oldUniverse = port.Universe;
			_universe = universe;
		}

		public bool CommandChangesProject => true;

		public string DisplayName { get; set; }

		public void Execute()
		{
			_port.Universe = _universe;
		}

		public void Undo()
		{
			_port.Universe = _oldUniverse;
		}

	}
}
