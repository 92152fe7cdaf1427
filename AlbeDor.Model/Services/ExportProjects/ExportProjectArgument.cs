/*
 * Input for a project export: the target file name, the scenarios to export (an empty list, not
 * null, when unset), a devices flag, and Fps, which defaults to 25.
 */
namespace AlbeDor.Model.Services.ExportProjects;

public class ExportProjectArgument
{
    public string Filename { get; init; }
    public List<ScenarioExportItem> Scenarios { get; init; } = new List<ScenarioExportItem>();
    public bool IsDevicesImport { get; init; }
    public int Fps { get; init; } = 25;
}
