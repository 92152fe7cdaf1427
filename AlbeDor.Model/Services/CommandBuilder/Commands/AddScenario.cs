/*
 * Creates a new scenario with a ready-made default chain beneath it as an undoable command. The
 * constructor builds one task, one unit, one track and one default effect, links them under the
 * scenario, and keeps all five objects. Execute registers them with the scenario manager, and Undo
 * passes only the scenario to RemoveObjects.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Utils;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class AddScenario : IAppCommand
    {
        private readonly ScenarioManager _scenarioManager;
        private readonly Scenario _scenario;
        private readonly LCObject[] _objects;
        
        public AddScenario(ScenarioManager scenarioManager, IEffectFactory effectFactory, Scenario scenario)
        {
            _scenario = scenario;
            _scenarioManager = scenarioManager;
            DisplayName = string.Format(Resources.Cmd_AddScenario, scenario.Name);
            // Four ids are drawn in turn from the manager, for the task, unit, track and effect;
            // because this happens once here, every redo reuses the same objects and ids.
            var scTask = new ScenarioTask() { Id = scenarioManager.GetNewCurrentId(), Name = "_1" };
            var unit = new Unit() { Id = scenarioManager.GetNewCurrentId(), Name = "_1" };
            var track = new Track() { Id = scenarioManager.GetNewCurrentId(), Name = "_1" };
            var effect = effectFactory.CreateDefault(track);
            // The effect built by the factory has its id overwritten with one issued by the
            // manager.
            effect.Id = scenarioManager.GetNewCurrentId();

            scenario.AddRange(new ScenarioTask[] { scTask });
            scTask.ChangeSequence(new System.Collections.Generic.Dictionary<Unit, long>() { { unit, 0L } });
            unit.Add(new TrackMixingInfo(track, Mixing.Normal, 0));
            track.ChangeSequence(new System.Collections.Generic.Dictionary<Effect, long>() { { effect, 0L } });

            _objects = new LCObject[] { scenario, scTask, unit, track, effect };

        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            _scenarioManager.AddObjects(_objects);
        }

        public void Undo()
        {
            _scenarioManager.RemoveObjects(_scenario);
        }
    }
}
