/*
 * Three-state value used by the export window: full, partial or empty.
 */
namespace AlbeDor.ViewModel.DialogWindows.ExportWindow;
public enum ScenarioUseNetState
{
    Full,
    Partial,
    Empty
}
