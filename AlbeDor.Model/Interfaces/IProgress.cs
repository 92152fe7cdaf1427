/*
 * A progress source that reports an integer value together with a text message.
 */
namespace AlbeDor.Model.Interfaces
{
    public interface IProgress
    {
        event Action<int, string> Report;
    }
}
