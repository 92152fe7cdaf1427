// Stand-in for DevExpress.Mvvm (not served by any registry): the event argument converter of
// DevExpress.Mvvm.UI, written from this project's callers (TabCaptionConverter).
namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// Turns an event's sender and arguments into a command parameter.
    /// </summary>
    public interface IEventArgsConverter
    {
        object Convert(object sender, object args);
    }
}
