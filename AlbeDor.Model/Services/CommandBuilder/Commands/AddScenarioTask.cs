/*
 * Adds a task to a scenario as an undoable command. Execute appends the task to the scenario and
 * registers the objects returned by its GetAllLCObjects with the scenario manager. Undo detaches
 * the task from the scenario and removes the task plus everything GetAllChildren returns for it.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Collections.Generic;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class AddScenarioTask : IAppCommand
    {
        private readonly ScenarioManager _scenarioManager;
        private readonly Scenario _scenario;
        private readonly ScenarioTask _scenarioTask;

        public AddScenarioTask(ScenarioManager scenarioManager, Scenario scenario, ScenarioTask scenarioTask)
        {
            _scenarioManager = scenarioManager;
            _scenario = scenario;
            _scenarioTask = scenarioTask;
            DisplayName = string.Format(Resources.Cmd_AddScenarioTask, scenarioTask.Name);
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            _scenario.AddRange(new ScenarioTask[] { _scenarioTask });
            // Collected anew at each run, so a redo registers the task's objects as they are at
            // that time.
            var objectsList = _scenarioTask.GetAllLCObjects<LCObject>();

            _scenarioManager.AddObjects(objectsList.ToArray());
        }

        public void Undo()
        {
            _scenario.Remove(_scenarioTask);

            // The task itself is listed first, then its children, all in one RemoveObjects call.
            var sceneObjects = new List<LCObject>();
            sceneObjects.Add(_scenarioTask);
            sceneObjects.AddRange(_scenarioTask.GetAllChildren<LCObject>());
            _scenarioManager.RemoveObjects(sceneObjects.ToArray());
        }
    }
}
