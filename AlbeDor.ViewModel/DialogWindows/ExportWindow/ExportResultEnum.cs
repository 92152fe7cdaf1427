/*
 * Outcome of an export. It is declared without a modifier, so it is internal to this assembly.
 */
namespace AlbeDor.ViewModel.DialogWindows.ExportWindow;

enum ExportResultEnum
{
    Completed,
    Failed,
    Cancelled,
};
