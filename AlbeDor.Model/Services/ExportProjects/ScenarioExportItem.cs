/*
 * Holds a scenario name, a flag for DMX stream export, and a group id.
 */
namespace AlbeDor.Model.Services.ExportProjects;

public class ScenarioExportItem
{
    public string ScenarioName { get; set; }
    public bool ExportAsDmxStream { get; set; }
    public int GroupId { get; set; }
}
