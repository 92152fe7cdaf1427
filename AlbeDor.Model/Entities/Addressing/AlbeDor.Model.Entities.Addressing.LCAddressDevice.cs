/*
 * Abstract addressing device that owns a list of ports and persists them only as port ids. Save
 * copies the ids of the current ports into _savePortIds; Load, given the full list of loaded
 * objects, rebuilds the port list from those ids.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Enums;

namespace AlbeDor.Model.Entities.Addressing
{
	public abstract class LCAddressDevice : LCAddressObject, ISaveLoad
	{
		private List<LCAddressDevicePort> _ports;

		[SaveLoad]
		private int[] _savePortIds;

		public virtual ProtocolType Protocol { get; }

		public ReadOnlyCollection<LCAddressDevicePort> Ports => new ReadOnlyCollection<LCAddressDevicePort>(_ports);

		protected LCAddressDevice(int id, int parentId, List<LCAddressDevicePort> ports)
		{
			SaveParentId = parentId;
			base.Id = id;
			_ports = ports;
		}

		/// <summary>
		/// Ports stay null until Load resolves these ids, so reading Ports before then throws from
		/// the ReadOnlyCollection constructor.
		/// </summary>
		protected LCAddressDevice(int id, int parentId, int[] ports)
		{
			SaveParentId = parentId;
			base.Id = id;
			_savePortIds = ports;
		}

		public override void UnsubscribeAllEvents()
		{
		}

		public virtual void Save(string projectFolderPath)
		{
			_savePortIds = (from x in Ports
			select x.Id).ToArray();
		}

		public virtual void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
		{
			List<LCAddressDevicePort> list = primitives.OfType<LCAddressDevicePort>().ToList();
			_ports = new List<LCAddressDevicePort>();
			// With no saved ids the port list is left empty but not null.
			if (_savePortIds == null)
			{
				return;
			}
			int[] savePortIds = _savePortIds;
			for (int i = 0; i < savePortIds.Length; i++)
			{
				int savePortId = savePortIds[i];
				// Ids with no matching port are skipped, and found ports keep the saved id order.
				LCAddressDevicePort port = list.FirstOrDefault((LCAddressDevicePort x) => x.Id == savePortId);
				if (port != null)
				{
					_ports.Add(port);
				}
			}
		}
	}
}
