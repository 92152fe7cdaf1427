/*
 * ApplicationException whose message quotes the id of the transition whose play items were not
 * found.
 */
namespace AlbeDor.Model.Exceptions
{
    public class NullPlayableItemsInTransitionException: ApplicationException
    {
        public NullPlayableItemsInTransitionException(int objectId) :
            base($"Play items for Transition (Id='{objectId}') is not found.")
        {
        }
    }
}
