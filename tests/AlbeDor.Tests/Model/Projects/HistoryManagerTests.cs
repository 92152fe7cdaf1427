/*
 * Drives HistoryManager's undo and redo with two commands. AddScenario registers a default
 * scenario's objects in a ScenarioManager. With ChangeName, renames of one object merge into one
 * step. The project manager is a ServiceDouble, which records whether the history marked the
 * project changed.
 */
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Commands;
using AlbeDor.Model.Services.History;
using AlbeDor.Model.Utils;
using Xunit;

namespace AlbeDor.Tests.Model.Projects;

public class HistoryManagerTests
{
    private readonly ScenarioManager _scenarioManager = new(new VersionControlManager(), null);
    private readonly AlbeDor.Model.Services.ProjectManager.IProjectManager _projectManager = ServiceDouble.Create<AlbeDor.Model.Services.ProjectManager.IProjectManager>();
    private readonly HistoryManager _history;

    public HistoryManagerTests()
    {
        _history = new HistoryManager(_projectManager, null);
    }

    [Fact]
    public void AddScenario_IsExecutedUndoneAndRedone()
    {
        var scenario = _scenarioManager.CreateDefaultScenario();
        var command = new AddScenario(_scenarioManager, new EffectFactory(_projectManager, _scenarioManager), scenario);

        _history.Execute(command);
        var added = _scenarioManager.GetPrimitives<LCObject>().Select(x => x.Id).ToList();
        // A default scenario added through AddScenario registers five objects.
        Assert.Equal(5, added.Count);
        // The cast goes through object because the proxy's type derives from ServiceDouble while
        // the field is typed as the interface.
        Assert.True(((ServiceDouble)(object)_projectManager).IsProjectChanged);

        _history.Undo();
        Assert.Empty(_scenarioManager.GetPrimitives<LCObject>());
        Assert.True(_history.CanRedo);

        _history.Redo();
        // Redo restores the same Ids in the same order, and the same Scenario instance.
        Assert.Equal(added, _scenarioManager.GetPrimitives<LCObject>().Select(x => x.Id));
        Assert.Same(scenario, Assert.Single(_scenarioManager.GetPrimitives<Scenario>()));
    }

    [Fact]
    public void RenamesOfOneObject_AreOneStep_AndANewCommandClearsRedo()
    {
        var scenario = new Scenario { Id = 1, Name = "Evening" };
        var other = new Scenario { Id = 2, Name = "Night" };

        _history.Execute(new ChangeName(scenario, "Dusk"));
        _history.Execute(new ChangeName(scenario, "Late evening"));
        // Both renames of one scenario share a single undo entry, and undoing it returns to the
        // name from before either rename.
        Assert.Single(_history.UndoCommands);

        _history.Undo();
        Assert.Equal("Evening", scenario.Name);
        _history.Redo();
        Assert.Equal("Late evening", scenario.Name);

        _history.Undo();
        _history.Execute(new ChangeName(other, "Midnight"));
        // The undone rename is gone from redo, and only the new rename is left to undo.
        Assert.False(_history.CanRedo);
        Assert.Single(_history.UndoCommands);
    }
}
