/*
 * Plain settable holder for a maximum row count.
 */
namespace AlbeDor.Model.Entities.Addressing.CreationParams
{
	public class MaxRowsAddressingOption : BaseOption
	{
		public int MaxRowsCount { get; set; }
	}
}
