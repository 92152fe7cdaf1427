/*
 * Holds registered lamps with a lookup by LampId and the sum of their ArraySize values; only the
 * setter rebuilds both, so editing the list in place leaves them stale.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Base;
using NLog;

namespace AlbeDor.Model.Entities.Addressing
{
	public class LCAddressRegisteredMap
	{
		private List<LCAddressRegisteredLamp> _registeredLamps;

		public int ByteArraySize { get; private set; }

		public Dictionary<int, LCAddressRegisteredLamp> RegisteredLampsMap { get; private set; }

		public List<LCAddressRegisteredLamp> RegisteredLamps
		{
			get
			{
				return _registeredLamps;
			}
			set
			{
				_registeredLamps = value;
				// Duplicate LampIds make ToDictionary throw after the list field is already
				// replaced.
				RegisteredLampsMap = _registeredLamps.ToDictionary((LCAddressRegisteredLamp x) => x.LampId, (LCAddressRegisteredLamp x) => x);
				if (_registeredLamps.Count > 0)
				{
					// Example: lamps with ArraySize 3 and 6 give 9.
					ByteArraySize = _registeredLamps.Sum((LCAddressRegisteredLamp x) => x.ArraySize);
				}
				else
				{
					ByteArraySize = 0;
				}
			}
		}

		public void Clear()
		{
			RegisteredLampsMap?.Clear();
			_registeredLamps?.Clear();
			ByteArraySize = 0;
		}
	}
}
