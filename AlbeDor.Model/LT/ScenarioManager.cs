using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ShaderEffects.Gl;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AlbeDor.Model.LT
{
    /// <summary>
    /// Registry of the scenarios and everything in them (tasks, units, tracks, effects,
    /// transitions). Saves them to the project's scenarios folder and loads them from there.
    /// </summary>
    public class ScenarioManager : BaseLCObjectsManager
    {
        private const string ScenariosFileName = "Scenarios.lcez";

        private readonly IVersionControlManagerEx _versionControlManagerEx;
        private readonly IGraphicApi _graphicApi;

        public event EventHandler<UpdateObjectsEventArgs> ObjectsUpdated;

        public ScenarioManager(IVersionControlManagerEx versionControlManagerEx, IGraphicApi graphicApi)
        {
            _versionControlManagerEx = versionControlManagerEx;
            _graphicApi = graphicApi;
        }

        #region Scenarios
        /// <summary>
        /// Names of all scenarios.
        /// </summary>
        public List<string> AvailableScenarios => GetPrimitives<Scenario>().Select(x => x.Name).ToList();

        /// <summary>
        /// Names of the scenarios that are switched on.
        /// </summary>
        public List<string> EnabledScenarios => GetPrimitives<Scenario>().Where(x => x.IsEnabled).Select(x => x.Name).ToList();

        /// <summary>
        /// An empty scenario with a new id and a name no other scenario has; it is not added.
        /// </summary>
        public Scenario CreateDefaultScenario()
        {
            return new Scenario
            {
                Id = GetNewCurrentId(),
                Name = GetNewName(nameof(Scenario), 0, AvailableScenarios),
            };
        }

        /// <summary>
        /// A name for an entity moved (isRename) or copied under parentId: a moved one keeps its
        /// name while no sibling has it, a copy always gets a number.
        /// </summary>
        public string GetNewName(string name, int parentId, bool isRename)
        {
            return GetNewName(name, parentId, null, !isRename);
        }

        public void RenameScenario(Scenario scenario, string newName)
        {
            scenario.Name = newName;
        }

        /// <summary>
        /// A scenario name must not be empty nor taken by another scenario.
        /// </summary>
        public bool IsScenarioNameCorrect(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && !AvailableScenarios.Contains(name);
        }
        #endregion

        #region BaseLCObjectsManager
        /// <summary>
        /// A scenario comes together with everything it holds, so that undoing its removal brings
        /// all of it back.
        /// </summary>
        public override void AddObjects(params LCObject[] objects)
        {
            var items = objects.ToList();
            foreach (var scenario in objects.OfType<Scenario>())
            {
                items.AddRange(scenario.GetAllChildren<LCObject>());
            }
            var addedItems = AddRangeToLcObjectsList(items.ToArray());
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(addedItems, InformAction.Add));
        }

        /// <summary>
        /// A scenario goes together with everything it holds.
        /// </summary>
        public override void RemoveObjects(params LCObject[] objects)
        {
            var items = objects.ToList();
            foreach (var scenario in objects.OfType<Scenario>())
            {
                items.AddRange(scenario.GetAllChildren<LCObject>());
            }
            items = items.Distinct().ToList();
            RemoveRangeFromLcObjectsList(items.ToArray());
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(items, InformAction.Remove));
        }

        public override void RemoveAllObjects()
        {
            ClearLcObjectsList();
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(null, InformAction.RemoveAll));
        }
        #endregion

        #region Save, Load
        /// <summary>
        /// Writes every scenario object to Scenarios.lcez in the project's scenarios folder; media
        /// files go along into that folder.
        /// </summary>
        public void SaveScenarios(string projectPath, string projectName, bool autoSave = false)
        {
            var folder = LCFileManager.GetScenariosFolderPath(projectPath);
            LCFileManager.CreateIfNotExist(folder, FileAttributes.Directory);
            var objects = GetPrimitives<LCObject>().OfType<ISaveLoad>().ToList();
            _versionControlManagerEx.ConvertToVCAndSave(objects, projectPath, Path.Combine(folder, ScenariosFileName), true);
        }

        /// <summary>
        /// Reads the scenarios saved with the project and links them up again: parents, children,
        /// transitions and the project's rasters. With scenarioNames given, only the scenarios named
        /// there are switched on. A project without scenarios loads as empty. False when the file
        /// could not be read.
        /// </summary>
        public bool LoadScenarios(string projectPath, List<string> scenarioNames, List<Raster> rasters, bool isNewFormat)
        {
            var filePath = Path.Combine(LCFileManager.GetScenariosFolderPath(projectPath), ScenariosFileName);
            if (!File.Exists(filePath))
            {
                return true;
            }
            bool withErrors;
            try
            {
                var loaded = _versionControlManagerEx.LoadAndConvertFromVC(filePath, true, out withErrors);
                foreach (var shader in loaded.OfType<ShaderEffect>())
                {
                    shader.SetGraphicApi(_graphicApi);
                }
                for (int i = 0; i < loaded.Count; i++)
                {
                    loaded[i].Load(loaded, i, projectPath);
                }
                foreach (var item in loaded.OfType<PlayingEntityWithRaster>())
                {
                    item.RestoreRaster(rasters);
                }
                if (scenarioNames is { Count: > 0 })
                {
                    foreach (var scenario in loaded.OfType<Scenario>())
                    {
                        scenario.IsEnabled = scenarioNames.Contains(scenario.Name);
                    }
                }
                AddObjects(loaded.OfType<LCObject>().ToArray());
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                return false;
            }
            return !withErrors;
        }
        #endregion
    }
}
