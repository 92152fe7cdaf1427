using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Services.CommandBuilder.Commands;
using AlbeDor.Model.Services.History;
using AlbeDor.Model.Services.ProjectManager;
using Xunit;

namespace AlbeDor.Tests.Model.Projects;

/// <summary>
/// Undo steps of the scene and scenario editors, run through the history as the rooms run them.
/// </summary>
public class HistoryCommandsTests
{
    private readonly HistoryManager _history = new(ServiceDouble.Create<IProjectManager>(), null);

    [Fact]
    public void DetachingAnObjectTwice_IsOneStep_AndUndoPutsItBackUnderItsParent()
    {
        var mast = new LCSceneEntity { Id = 1, Name = "Mast" };
        var arm = new LCSceneEntity { Id = 2, Name = "Arm", Parent = mast };

        _history.Execute(new ResetSceneObjectParent([arm]));
        _history.Execute(new ResetSceneObjectParent([arm]));
        _history.Undo();

        Assert.Same(mast, arm.Parent);
        Assert.False(_history.CanUndo);
    }
}
