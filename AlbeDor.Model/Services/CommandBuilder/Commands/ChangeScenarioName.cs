/*
 * Undoable rename of a scenario that routes both directions through the scenario manager instead
 * of setting the name directly; the previous name is taken from the scenario at construction.
 * Renames of the same scenario can be merged, and the merged command keeps this instance's old
 * name while adopting the other command's new name.
 */
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeScenarioName : IAppCommand, IGroupable {
    readonly ScenarioManager _scenarioManager;
    readonly Scenario _scenario;
    readonly string _oldName;
    string _newName;

    public ChangeScenarioName(ScenarioManager scenarioManager, Scenario scenario, string newName) {
        DisplayName = Resources.Cmd_Rename;
        _scenarioManager = scenarioManager;
        _scenario = scenario;
        _newName = newName;
        _oldName = scenario.Name;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute() {
        _scenarioManager.RenameScenario(_scenario, _newName);
    }

    public void Undo() {
        _scenarioManager.RenameScenario(_scenario, _oldName);
    }

    public bool CanGroupWithPrevious(IAppCommand command) {
        var objFromNewState = command as ChangeScenarioName;
        // Scenarios are matched by Id rather than by reference.
        return objFromNewState is not null && _scenario.Id == objFromNewState._scenario.Id;
    }

    public void GroupWithPrevious(IAppCommand command) {
        var textCommand = command as ChangeScenarioName;
        if(textCommand is not null) {
            _newName = textCommand._newName;
        }
    }
}
