/*
 * Base for addressing objects that keep their parent as a plain saved id, which ParentId returns
 * directly.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Entities.Addressing
{
	public abstract class LCAddressObject : LCObject
	{
		[SaveLoad]
		protected int SaveParentId { get; set; }

		public override int ParentId => SaveParentId;

		protected LCAddressObject()
		{
		}

		public abstract void UnsubscribeAllEvents();
	}
}
