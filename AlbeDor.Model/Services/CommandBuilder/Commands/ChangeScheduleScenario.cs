/*
 * Undoable command that assigns a different scenario to a schedule item and puts back the scenario
 * it had at construction.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeScheduleScenario : IAppCommand {
    readonly LCScheduleItem _scheduleItem;
    readonly Scenario _scenario,_oldScenario;

	public ChangeScheduleScenario(LCScheduleItem scheduleItem, Scenario scenario) {
        DisplayName = Resources.Cmd_ChangeScheduleScenario;
        _scheduleItem = scheduleItem;
		_scenario = scenario;
		// Taken at construction; Undo writes this exact reference back to the item.
		_oldScenario = _scheduleItem.Scenario;
	}

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute( ) {
        _scheduleItem.Scenario = _scenario;
    }

    public void Undo( ) {
        _scheduleItem.Scenario = _oldScenario;
    }
}
