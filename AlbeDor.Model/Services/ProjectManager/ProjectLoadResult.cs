/*
 * Records whether each part of a project loaded. Every flag starts true, and Success stays true
 * only while all seven flags remain true, so clearing any one of them makes the whole load count
 * as failed.
 */
namespace AlbeDor.Model.Services.ProjectManager
{
    public class ProjectLoadResult
    {
        public bool Success => SceneManager && RasterManager && ScenarioManager && AddressingManager && SchedulerManager && DocumentManager && Common;
        public bool SceneManager { get; set; } = true;
        public bool RasterManager { get; set; } = true;
        public bool ScenarioManager { get; set; } = true;
        public bool AddressingManager { get; set; } = true;
        public bool SchedulerManager { get; set; } = true;
        public bool DocumentManager { get; set; } = true;
        public bool Common { get; set; } = true;
    }
}
