/*
 * Asks the scenario manager for a default scenario, then records adding it and selecting its first
 * Effect descendant in one history container. If the scenario has no Effect, FirstOrDefault yields
 * null and the selection array holds a single null element.
 */
using System.Linq;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands
{
    class AddScenarioCmd : CustomCommand
    {
        private readonly ScenarioManager _scenarioManager;

        public AddScenarioCmd(ScenarioManager scenarioManager)
        {
            _scenarioManager = scenarioManager;
        }

        public override void Execute(object parameter)
        {
            var scenario = _scenarioManager.CreateDefaultScenario();
            HistoryCommandBuilder.Current.OpenContainer();
            HistoryCommandBuilder.Current.AddScenarioCommand(scenario);
            HistoryCommandBuilder.Current.SelectObjects(new[] { scenario.GetAllChildren<Effect>().FirstOrDefault() });
            HistoryCommandBuilder.Current.CloseContainer();
        }
    }
}
