/*
 * Drives the project lifecycle: creating, opening, saving and closing projects. The current
 * Project, its paths and its scene size are exposed to other services. LoadProjectStage names the
 * steps of a load, from Init to Complete, and LoadProjectStageChanged carries the stage that has
 * been reached. Opening returns a ProjectLoadResult, and saving can either keep the current
 * location or target a new directory and name. Entries can be removed from the recent-project list
 * by path.
 */
using AlbeDor.Model.Entities;
using AlbeDor.Model.Rooms;

namespace AlbeDor.Model.Services.ProjectManager
{
    public enum LoadProjectStage
    {
        Init,
        Scene,
        Raster,
        Scenario,
        Addressing,
        Documentation,
        Scheduler,
        Build,
        Complete,
    }

    public interface IProjectManager
    {
        event EventHandler<EventArgs> ProjectChanged;

        event EventHandler ProjectLoaded;

        event EventHandler ProjectSaved;

        event EventHandler<int> ProjectSaveNotify;

        event EventHandler<LoadProjectStage> LoadProjectStageChanged;

        bool CanSaveProject { get; }

        bool IsProjectChanged { get; set; }
        
        Project CurrentProject { get; }

        string ProjectName { get; }

        string ProjectPath { get; }

        string ProjectSettingsPath { get; }

        string TempProjectPath { get; }

        int SceneWidth { get; }
        int SceneLength { get; }

        string GetProjectPath();

        bool CanOpenFile(string fullName);

        void CloseProject();

        Rooms.Rooms GetStartingRoom();

        bool IsProjectWasSaved();

        ProjectLoadResult OpenProject(string fullName);

        void SaveProject(bool saveAs = false);

        void SaveProject(string directoryPath, string projectName);

        void CreateNewEmptyProject();

        bool MakeAndSaveScreenCapture(string fileName, int imageWidth, int imageHeight);

        /// <summary>
        /// Project info is read asynchronously, and the read can be cancelled through the token.
        /// </summary>
        Task<ProjectInfo> LoadProjectInfo(string projectFilePath, CancellationToken cancellationToken = default);

        /// <summary>
        /// Удаляет путь из списка последних проектов
        /// </summary>
        /// <param name="fileName">Путь к файлу проекта</param>
        void RemoveProjectFromRecentList(string fileName);
    }
}
