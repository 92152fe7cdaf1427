/*
 * Adds a new Unit to the ScenarioTask passed as the parameter; any other parameter does nothing.
 * The unit gets a fresh id and a name scoped to the task, and it is placed after the task's last
 * scheduled entity. Its start position, its addition and its selection are recorded in one history
 * container captioned with its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Commands
{
    class AddUnitCmd : CustomCommand
    {
        private readonly ScenarioManager _scenarioManager;

        public AddUnitCmd(ScenarioManager scenarioManager)
        {
            _scenarioManager = scenarioManager;
        }

        public override void Execute(object parameter)
        {
            if (parameter is ScenarioTask task)
            {
                var unit = new Unit()
                {
                    Parent = task,
                };
                unit.Id = _scenarioManager.GetNewCurrentId();
                unit.Name = _scenarioManager.GetNewName(string.Empty, unit.Parent.Id);

                // The new start is the largest existing start plus that entity's length in ticks,
                // with a minimum step of 100. Example: with starts at 0 and 500, and the entity at
                // 500 lasting 40 ticks, the start is 500 + max(40, 100) = 600. A task with no
                // entries starts the unit at 0.
                var starts = task.StartToEntityDictionary;
                long newStart = 0;
                if (starts.Any())
                {
                    long maxKey = starts.Max(x => x.Key);
                    newStart = maxKey + Math.Max(starts[maxKey].TotalTicks, 100);
                }


                Dictionary<Unit, long> units = new()
                {
                    { unit, newStart }
                };
                HistoryCommandBuilder.Current.OpenContainer();
                HistoryCommandBuilder.Current.ChangeSequenceCommand(task, units);
                HistoryCommandBuilder.Current.AddScenarioObjects(unit);
                HistoryCommandBuilder.Current.SelectObjects(new[] { unit });
                HistoryCommandBuilder.Current.CloseContainer(string.Format(Resources.Cmd_AddUnit, unit.Name));
            }
        }
        
    }
}
