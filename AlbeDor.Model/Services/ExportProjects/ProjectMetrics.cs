/*
 * Holds plain settable counts of lamps, rasters, universes and devices for a project.
 */
namespace AlbeDor.Model.Services.ExportProjects;

public class ProjectMetrics
{
    public int LampsCount { get; set; }
    public int RastersCount { get; set; }
    public int UniversesCount { get; set; }
    public int DevicesCount { get; set; }
}
