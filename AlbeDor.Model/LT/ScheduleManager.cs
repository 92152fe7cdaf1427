using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.Serialization;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AlbeDor.Model.LT
{
    /// <summary>
    /// Registry of the schedule groups, their schedules and the schedules' tasks. The groups of a
    /// project are kept in schedule files (.lcsked) in the project's schedules folder; the
    /// scheduler settings name the files and the one in use. A task's scenario is saved by name and
    /// found again among the project's scenarios on load.
    /// </summary>
    public class ScheduleManager : BaseLCObjectsManager
    {
        private readonly ISettingsService _settingsService;
        private readonly ISerializationManager _serializer;
        private readonly ScenarioManager _scenarioManager;
        private string _projectPath;

        public event EventHandler<UpdateObjectsEventArgs> ObjectsUpdated;

        /// <summary>
        /// Raised when another schedule file is in use.
        /// </summary>
        public event Action ScheduleFileChanged;

        public ScheduleManager(ISettingsService settingsService, ISerializationManager serializer, ScenarioManager scenarioManager)
        {
            _settingsService = settingsService;
            _serializer = serializer;
            _scenarioManager = scenarioManager;
        }

        /// <summary>
        /// Set while the scheduler plays the groups; schedules are not edited then.
        /// </summary>
        public bool IsSchedulerRunning { get; set; }

        private SchedulerSettings Settings => _settingsService.GetSettings(SettingsType.Scheduler) as SchedulerSettings;

        #region Groups
        /// <summary>
        /// The registered groups in order of Index; a new list, so it may be edited and handed to
        /// PrepareSchedulesToAddOrSaveLoad.
        /// </summary>
        public List<LCScheduleGroup> GetScheduleGroups()
        {
            return GetPrimitives<LCScheduleGroup>().OrderBy(x => x.Index).ToList();
        }

        /// <summary>
        /// The group with the given Index, null when there is none.
        /// </summary>
        public LCScheduleGroup GetGroup(int index)
        {
            return GetPrimitives<LCScheduleGroup>(x => x.Index == index).FirstOrDefault();
        }

        /// <summary>
        /// Every object of the groups, each group followed by its schedules and then their tasks,
        /// with the parent ids set from the groups' contents.
        /// </summary>
        public List<LCScheduleObject> PrepareSchedulesToAddOrSaveLoad(List<LCScheduleGroup> groups)
        {
            var result = new List<LCScheduleObject>();
            foreach (var group in groups)
            {
                foreach (var schedule in group.Schedules)
                {
                    schedule.SaveParentId = group.Id;
                }
                result.Add(group);
                result.AddRange(group.GetGroupObjects());
            }
            return result;
        }
        #endregion

        #region BaseLCObjectsManager
        /// <summary>
        /// A schedule or task whose parent is registered and does not hold it yet is put back into
        /// its parent, as when a removal is undone.
        /// </summary>
        public override void AddObjects(params LCObject[] objects)
        {
            var addedItems = AddRangeToLcObjectsList(objects);
            foreach (var schedule in addedItems.OfType<LCSchedule>())
            {
                if (GetLCObjectById(schedule.SaveParentId) is LCScheduleGroup group && !group.Schedules.Contains(schedule))
                {
                    group.Schedules.Add(schedule);
                }
            }
            foreach (var item in addedItems.OfType<LCScheduleItem>())
            {
                if (GetLCObjectById(item.SaveParentId) is LCSchedule schedule && !schedule.ScheduleItems.Contains(item))
                {
                    schedule.ScheduleItems.Add(item);
                }
            }
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(addedItems, InformAction.Add));
        }

        /// <summary>
        /// Removed schedules and tasks are taken out of their parents too.
        /// </summary>
        public override void RemoveObjects(params LCObject[] objects)
        {
            foreach (var item in objects.OfType<LCScheduleItem>())
            {
                (GetLCObjectById(item.SaveParentId) as LCSchedule)?.ScheduleItems.Remove(item);
            }
            foreach (var schedule in objects.OfType<LCSchedule>())
            {
                (GetLCObjectById(schedule.SaveParentId) as LCScheduleGroup)?.Schedules.Remove(schedule);
            }
            var removedItems = RemoveRangeFromLcObjectsList(objects);
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(removedItems, InformAction.Remove));
        }

        public override void RemoveAllObjects()
        {
            ClearLcObjectsList();
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(null, InformAction.RemoveAll));
        }
        #endregion

        #region Files
        /// <summary>
        /// The folder of the project last loaded or saved, the temporary project folder before
        /// that.
        /// </summary>
        public string GetProjectPath()
        {
            return string.IsNullOrEmpty(_projectPath) ? LCFileManager.DefaultTempFolderProjectPath : _projectPath;
        }

        /// <summary>
        /// The schedule file in use, in the project's schedules folder.
        /// </summary>
        public string GetCurrentFilePath()
        {
            return Path.Combine(LCFileManager.GetScheduleFolderPath(GetProjectPath()), GetCurrentFileName());
        }

        /// <summary>
        /// Saves the groups to the file in use and loads the named file instead, which becomes the
        /// file in use; a file not there yet starts with no groups.
        /// </summary>
        public void ChangeSchedulerFile(string fileName)
        {
            SaveGroups(GetCurrentFilePath());

            var settings = Settings;
            if (settings != null)
            {
                settings.SchedulerFile.Value = fileName;
                if (!settings.ScheduleFiles.Value.Contains(fileName))
                {
                    settings.ScheduleFiles.Value.Add(fileName);
                }
            }

            LoadGroups(Path.Combine(LCFileManager.GetScheduleFolderPath(GetProjectPath()), fileName));
            ScheduleFileChanged?.Invoke();
        }

        /// <summary>
        /// Copies every task of the named schedule file of the project into the selected schedule of
        /// the current group (the first group and schedule when none is marked), with new ids.
        /// </summary>
        public void AddScheduleItems(string fileName)
        {
            var groups = GetScheduleGroups();
            var group = groups.FirstOrDefault(x => x.IsCurrent) ?? groups.FirstOrDefault();
            var schedule = group?.Schedules.FirstOrDefault(x => x.IsSelected) ?? group?.Schedules.FirstOrDefault();
            if (schedule == null)
            {
                return;
            }

            var importedGroups = ReadGroups(Path.Combine(LCFileManager.GetScheduleFolderPath(GetProjectPath()), fileName));
            foreach (var item in importedGroups.SelectMany(x => x.Schedules).SelectMany(x => x.ScheduleItems))
            {
                item.Id = GetNewCurrentId();
                item.SaveParentId = schedule.Id;
                schedule.ScheduleItems.Add(item);
            }

            var objects = PrepareSchedulesToAddOrSaveLoad(groups);
            RemoveAllObjects();
            AddObjects(objects.Cast<LCObject>().ToArray());
        }

        /// <summary>
        /// Saves the groups to the file in use of the project at projectPath.
        /// </summary>
        public void Save(string projectPath)
        {
            if (string.IsNullOrEmpty(projectPath))
            {
                return;
            }
            _projectPath = projectPath;
            SaveGroups(GetCurrentFilePath());
        }

        /// <summary>
        /// Loads the groups of the file in use of the project at projectPath; a project without
        /// one loads with no groups. False when the file could not be read.
        /// </summary>
        public bool Load(string projectPath, Project project)
        {
            _projectPath = projectPath;
            bool success = LoadGroups(GetCurrentFilePath());
            ScheduleFileChanged?.Invoke();
            return success;
        }

        private string GetCurrentFileName()
        {
            var fileName = Settings?.SchedulerFile.Value;
            return string.IsNullOrEmpty(fileName) ? SchedulerSettings.DefaultScheduleFile : fileName;
        }

        private void SaveGroups(string filePath)
        {
            try
            {
                LCFileManager.CreateIfNotExist(Path.GetDirectoryName(filePath), FileAttributes.Directory);
                File.WriteAllBytes(filePath, _serializer.Serialize(GetScheduleGroups()));
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, $"Cannot save the schedule file '{filePath}'.");
            }
        }

        private bool LoadGroups(string filePath)
        {
            RemoveAllObjects();
            if (!File.Exists(filePath))
            {
                return true;
            }
            try
            {
                var groups = ReadGroups(filePath);
                AddObjects(PrepareSchedulesToAddOrSaveLoad(groups).Cast<LCObject>().ToArray());
                return true;
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, $"Cannot load the schedule file '{filePath}'.");
                return false;
            }
        }

        /// <summary>
        /// The groups of a schedule file in order of Index, their tasks linked to the project's
        /// scenarios by name.
        /// </summary>
        private List<LCScheduleGroup> ReadGroups(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return new List<LCScheduleGroup>();
            }
            var groups = _serializer.Deserialize<List<LCScheduleGroup>>(File.ReadAllBytes(filePath)) ?? new List<LCScheduleGroup>();
            var scenarios = _scenarioManager.GetPrimitives<Scenario>();
            foreach (var item in groups.SelectMany(x => x.Schedules).SelectMany(x => x.ScheduleItems))
            {
                var scenarioName = item.ScenarioName;
                item.Scenario = scenarios.FirstOrDefault(x => x.Name == scenarioName);
                item.ScenarioName = scenarioName;
            }
            return groups.OrderBy(x => x.Index).ToList();
        }
        #endregion
    }
}
