/*
 * Undoable command that removes a scenario. If no scenario remains afterwards, it creates and adds
 * a default one. Undo removes that default scenario, if one was added, before restoring the
 * original.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class RemoveScenario : IAppCommand
    {
        private readonly ScenarioManager _scenarioManager;
        private readonly Scenario _scenario;
        /// <summary>
        /// Set only when Execute had to add a fallback scenario. Null otherwise, which tells Undo
        /// there is nothing extra to remove.
        /// </summary>
        private Scenario _defaultAddedScenario;

        public RemoveScenario(ScenarioManager scenarioManager, Scenario scenario)
        {
            _scenarioManager = scenarioManager;
            _scenario = scenario;
            DisplayName = string.Format(Resources.Cmd_RemoveScenario, scenario.Name);
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }
        public void Execute()
        {
            _scenarioManager.RemoveObjects(_scenario);
            // When other scenarios remain, return early and leave _defaultAddedScenario null.
            if (_scenarioManager.AvailableScenarios.Any()) return;
            _defaultAddedScenario = _scenarioManager.CreateDefaultScenario();
            _scenarioManager.AddObjects(_defaultAddedScenario);
        }

        public void Undo()
        {
            if (_defaultAddedScenario != null)
            {
                _scenarioManager.RemoveObjects(_defaultAddedScenario);
                // Cleared so a later Undo does not remove it again. A repeated Execute sets it
                // afresh.
                _defaultAddedScenario = null;
            }
            _scenarioManager.AddObjects(_scenario);
        }
    }
}
