/*
 * Exception with a fixed message for a dimension missing from a dictionary.
 */
namespace AlbeDor.Model.Exceptions
{
    public class DimensionNotFoundException: Exception
    {
        public DimensionNotFoundException()
        : base("Dimension not found in dictionary")
        {
        }
    }
}
