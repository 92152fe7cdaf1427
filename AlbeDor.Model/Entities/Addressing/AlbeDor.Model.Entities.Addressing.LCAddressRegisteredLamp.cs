/*
 * Record of one lamp's LampId, ArrayIndex, ArraySize and IsReverse values, all settable; its Save
 * and Load do nothing.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.Model.Entities.Addressing
{
	public class LCAddressRegisteredLamp : ISaveLoad
	{
		[SaveLoad]
		public int LampId { get; set; }

		[SaveLoad]
		public int ArrayIndex { get; set; }

		[SaveLoad]
		public bool IsReverse { get; set; }

		[SaveLoad]
		public int ArraySize { get; set; }

		public void Save(string projectFolderPath)
		{
		}

		public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
		{
		}
	}
}
