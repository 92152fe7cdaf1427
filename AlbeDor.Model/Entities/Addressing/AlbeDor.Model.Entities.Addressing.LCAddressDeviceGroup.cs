/*
 * Addressing group node that carries only an id, a name and a saved parent id; its Save, Load and
 * UnsubscribeAllEvents do nothing.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.Model.Entities.Addressing
{
	public class LCAddressDeviceGroup : LCAddressObject, ISaveLoad
	{
		/// <summary>
		/// Sets only the parent link and leaves Id and Name unset.
		/// </summary>
		public LCAddressDeviceGroup(int parentId)
		{
			SaveParentId = parentId;
		}

		public LCAddressDeviceGroup(int id, string name, int parentId)
		{
			base.Id = id;
			base.Name = name;
			SaveParentId = parentId;
		}

		public void Save(string projectFolderPath)
		{
		}

		public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
		{
		}

		public override void UnsubscribeAllEvents()
		{
		}
	}
}
