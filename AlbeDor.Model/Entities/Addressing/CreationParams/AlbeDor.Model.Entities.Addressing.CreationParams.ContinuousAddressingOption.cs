/*
 * Plain settable pair of start and end DMX addresses.
 */
namespace AlbeDor.Model.Entities.Addressing.CreationParams
{
	public class ContinuousAddressingOption : BaseOption
	{
		public int StartDmxAddress { get; set; }

		public int EndDmxAddress { get; set; }
	}
}
