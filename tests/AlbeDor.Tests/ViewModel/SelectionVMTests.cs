/*
 * Builds the property panel for a selection of one lamp over a room with history. It sets the
 * brightness to 0.99 and checks that exactly one ChangeLampBrightness command was recorded.
 */
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.LampData;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.CommandBuilder.Commands;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Tests.Model.Projects;
using AlbeDor.ViewModel.PropertyGridItems;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The property panel of a selection holding one lamp.
/// </summary>
[Collection(nameof(HistoryCommandBuilder))]
public class SelectionVMTests
{
    [Fact]
    public void MovingTheDimmingSliderOneTick_DimsTheLamps()
    {
        var scenarios = new ScenarioManager(new VersionControlManager(), null);
        var room = TimelineRoom.WithHistory(scenarios, ServiceDouble.Create<IProjectManager>());
        var lamp = new LCLamp { Id = 1, Name = "Spot", LampDescriptor = new LCLampDescriptor() };
        // The panel reaches the room through RoomManagerDouble.For, so its command lands in
        // room.History, which is checked below.
        var panel = new SelectionVM([lamp], RoomManagerDouble.For(room), ServiceDouble.Create<ISelection>(),
            null!, ServiceDouble.Create<IColorsMap>(), null!, null!);

        // 0.99 is one tick below full brightness, and even this small step must record a command.
        panel.Brightness = 0.99f;

        Assert.IsType<ChangeLampBrightness>(Assert.Single(room.History.UndoCommands));
    }
}
