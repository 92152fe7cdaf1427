/*
 * Specializes the model's project manager for playback. It starts in the player room and sends
 * commands to devices by default. It also adds scheduler and multi-player handling to saving,
 * closing and loading. A save writes scene objects, addressing and the schedule every time. Only a
 * save-as also writes scenarios, rasters, documentation, settings, the recent-project entry and a
 * preview image. Loading is described as an ordered list of load items. The scenario and
 * addressing items read data that the raster and scene loads provide.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Serialization;

#endregion

namespace AlbeDor.Control.Services;

public class ProjectManager : Model.Services.ProjectManager.ProjectManager
{
    private readonly ScheduleManager _scheduleManager;
    private readonly MultiPlayer _multiPlayer;
    private readonly DocumentationManager _documentationManager;
    /// <summary>
    /// Serializes Save calls on this instance, so two saves never write the same folders at once.
    /// </summary>
    private readonly object _lock = new();

    public ProjectManager(
        ISerializationManager serializationManager,
        ILogicalTreeService logicalTreeService,
        ScenarioManager scenarioManager,
        IScenarioPlayer scenarioPlayer,
        RasterManager rasterManager,
        IAddressingManager addressingManager,
        ScheduleManager scheduleManager,
        DocumentationManager documentationManager,
        ILayerManager layerManager,
        IRoomManager roomManager,
        ISettingsService settingsService,
        MultiPlayer multiPlayer)
        : base(
            serializationManager,
            logicalTreeService,
            scenarioManager,
            scenarioPlayer,
            rasterManager,
            addressingManager,
            documentationManager,
            layerManager,
            roomManager,
            settingsService)
    {
        _scheduleManager = scheduleManager;
        _multiPlayer = multiPlayer;
        // Also handed to the base constructor, but kept here because Save calls it directly with
        // its own flag.
        _documentationManager = documentationManager;
    }

    protected override bool DefaultSendCommandsToDevices => true;

    public override Rooms GetStartingRoom()
    {
        return Rooms.Player;
    }

    protected override void Save(string path, string settingsPath, bool saveAs)
    {
        // An empty or null path makes the save a no-op, with no folders created.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        lock (_lock)
        {
            // Both folders must exist before any manager writes files into them.
            LCFileManager.CreateIfNotExist(path, FileAttributes.Directory);
            LCFileManager.CreateIfNotExist(settingsPath, FileAttributes.Directory);

            if (saveAs)
            {
                // Recorded before the scenarios are written, so the project lists exactly the
                // scenarios enabled at save time.
                CurrentProject.ScenarioNames = ScenarioManager.EnabledScenarios;
                SceneManager.SaveSceneObjects(path, false);
                SaveProjectRepository(SceneManager.GetPrimitives<LCSceneEntity>().ToArray(), path);
                RasterManager.Save(path, CurrentProject.Name);
                ScenarioManager.SaveScenarios(path, CurrentProject.Name);
                _documentationManager.Save(path, CurrentProject.Name, false);
                SaveProjectSettings(settingsPath);

                // A project named "Hall" saved to "Shows" is recorded as "Shows/Hall.lcdz", using
                // the platform's path separator.
                var savePath = Path.Combine(path, $"{CurrentProject.Name}.lcdz");
                SaveRecentSettings(savePath);
                // The 640×480 preview's name carries the local time to the second, so previews
                // taken in different seconds do not overwrite each other.
                MakeAndSaveScreenCapture($"Preview_{DateTime.Now:yyMMdd-HHmmss}.png", 640, 480);
            }

            // Runs for both plain saves and save-as, after the full write when saveAs is true.
            SceneManager.SaveSceneObjectsOnly(path);
            AddressingManager.Save(path, CurrentProject.Name);
            _scheduleManager.Save(path);

        }
    }
    public override void CloseProject()
    {
        // The scheduler is stopped and emptied, and the player stopped, before the base teardown
        // runs.
        _scheduleManager.IsSchedulerRunning = false;
        _scheduleManager.RemoveAllObjects();
        _multiPlayer.Stop(true);

        base.CloseProject();
    }

    /// <summary>
    /// The scenario item reads rasters from RasterManager at the moment it runs, so it depends on
    /// the raster item running first. The addressing item likewise takes lamps from the already
    /// loaded scene. Each SetResult stores that manager's bool outcome in its own field of the
    /// result object.
    /// </summary>
    protected override List<LoadManagerFuncItem> GetLoadActionItems(bool isNewProjectFormat)
    {
        return
        [
            new LoadManagerFuncItem
            {
                // ProjectPath and the project are read when the function runs, not when this list
                // is built. The isNewProjectFormat flag is captured now.
                LoadFunction = () => RasterManager.Load(ProjectPath, isNewProjectFormat),
                ManagerName = "Raster Manager",
                SetResult = (r, b) => r.RasterManager = b,
                LoadProjectStage = LoadProjectStage.Raster
            },
            new LoadManagerFuncItem
            {
                LoadFunction = () => ScenarioManager.LoadScenarios(ProjectPath,
                    CurrentProject.ScenarioNames,
                    RasterManager.GetPrimitives<Raster>().ToList(),
                    isNewProjectFormat),
                ManagerName = "Scenario Manager",
                SetResult = (r, b) => r.ScenarioManager = b,
                LoadProjectStage = LoadProjectStage.Scenario

            },
            new LoadManagerFuncItem
            {
                LoadFunction = () => _scheduleManager.Load(ProjectPath, CurrentProject),
                ManagerName = "Scheduler Manager",
                SetResult = (r, b) => r.SchedulerManager = b,
                LoadProjectStage = LoadProjectStage.Scheduler
            },
            new LoadManagerFuncItem
            {
                LoadFunction = () =>
                    AddressingManager.Load(ProjectPath, SceneManager.GetPrimitives<LCLamp>().ToList(),
                        isNewProjectFormat),
                ManagerName = "Addressing Manager",
                SetResult = (r, b) => r.AddressingManager = b,
                LoadProjectStage = LoadProjectStage.Addressing
            }
        ];
    }

    /// <summary>
    /// Only the project-level settings are consulted, not any other settings type.
    /// </summary>
    protected override bool IsProjectSettingsChanged()
    {
        return SettingsService.GetSettings(SettingsType.Project).IsChanged;
    }
}
