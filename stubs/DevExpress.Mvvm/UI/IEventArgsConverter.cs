// Stand-in for DevExpress.Mvvm (not served by any registry): the event argument converter of
// DevExpress.Mvvm.UI, written from this project's callers (TabCaptionConverter).
namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// Turns an event's sender and arguments into the parameter EventToCommand hands its command.
    /// </summary>
    public interface IEventArgsConverter
    {
        object Convert(object sender, object args);
    }
}
