/*
 * Contract for exporting the open project: a pre-check that returns a reason, a cancellable export
 * with progress events, and project metrics.
 */
using AlbeDor.Model.Services.ExportProjects;
using System.ComponentModel;

namespace AlbeDor.Model.Interfaces.ExportProjects
{
    public interface IProjectExporter
    {
        void ExportCurrentProject(ExportProjectArgument argument, CancellationToken cancellationToken = default);

        bool CanExport(out string message);

        event ProgressChangedEventHandler ProgressChanged;

        ProjectMetrics GetStatistics();
    }
}
