/*
 * Undoable command that removes a batch of scenario tasks together with all their descendant
 * objects. The constructor records, for each parent scenario, every removed task keyed by its
 * index in that scenario's task list. Execute detaches the tasks from their scenarios and then
 * removes all collected objects from the manager. Undo hands the recorded index maps back to the
 * scenarios and then re-adds the objects.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class RemoveScenarioTasks : IAppCommand
    {
        private readonly LCObject[] _removeObjects;
        private readonly Dictionary<Scenario, Dictionary<int, ScenarioTask>> _changeScenario;
        private readonly ScenarioManager _scenarioManager;

        public RemoveScenarioTasks(ScenarioManager scenarioManager, List<ScenarioTask> tasks)
        {
            _scenarioManager = scenarioManager;
            // The first task names the command, so an empty list throws here.
            DisplayName = string.Format(Resources.Cmd_RemoveScenarioTask, tasks.ElementAt(0).Name);
            var list = tasks.SelectMany(a => a.GetAllChildren<LCObject>()).ToList();
            // Descendants come first and the tasks themselves are appended last.
            list.AddRange(tasks);

            _removeObjects = list.ToArray();

            _changeScenario = tasks.GroupBy(a=>(Scenario)a.Parent)
                .ToDictionary(a=>a.Key,
                removeTasks =>
                {
                    var list = removeTasks.Key.ScenarioTasks.ToList();
                    Dictionary<int, ScenarioTask> dic = new Dictionary<int, ScenarioTask>();
                    foreach (var itm in removeTasks)
                    {
                        // Indexes reflect the scenario's order before removal. For example,
                        // removing the tasks at positions 1 and 3 of five records {1, 3}. A task
                        // that is not in the list gets -1.
                        dic[list.IndexOf(itm)] = itm;
                    }

                    return dic;
                });
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }
        public void Execute()
        {
            _changeScenario.ForEach(a =>
            {
                var scenario = a.Key;
                var playingEntities = a.Value.Values.ToArray();
                scenario.RemoveRange(playingEntities);
            });

            _scenarioManager.RemoveObjects(_removeObjects);
        }

        public void Undo()
        {
            _changeScenario.ForEach(a =>
            {
                var scenario = a.Key;
                var dic = a.Value;
                // Receives the original index-to-task map built in the constructor.
                scenario.InsertRange(dic);
            });

            _scenarioManager.AddObjects(_removeObjects);
        }
    }
}
