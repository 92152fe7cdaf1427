/*
 * Pairs an export outcome value with a message text.
 */
namespace AlbeDor.ViewModel.DialogWindows.ExportWindow
{
    internal class ExportLightControlResult
    {
        public ExportResultEnum Result { get; set; }
        public string Message { get; set; }
    }
}
