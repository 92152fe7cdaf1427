/*
 * Empty abstract base shared by the addressing option classes.
 */
namespace AlbeDor.Model.Entities.Addressing.CreationParams
{
	public abstract class BaseOption
	{
		protected BaseOption()
		{
		}
	}
}
