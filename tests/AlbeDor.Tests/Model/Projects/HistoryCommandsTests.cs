/*
 * Runs single undoable edits on scene objects, lamps and a scenario track through a
 * HistoryManager, then checks the state after Execute and Undo. Each test gets its own history and
 * ScenarioManager from the fields, because xUnit creates the class anew for every test. TrackOf
 * and Effect build a one-track scenario registered in that manager. ServiceDouble and
 * EmptySelection answer for the services that the commands are given but the tests do not inspect.
 */
using System.Reflection;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.CommandBuilder.Commands;
using AlbeDor.Model.Services.History;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.Tests.ViewModel;
using Xunit;

namespace AlbeDor.Tests.Model.Projects;

/// <summary>
/// Undo steps of the scene and scenario editors, run through the history as the rooms run them.
/// </summary>
public class HistoryCommandsTests
{
    private readonly HistoryManager _history = new(ServiceDouble.Create<IProjectManager>(), null);
    private readonly ScenarioManager _scenarios = new(new VersionControlManager(), null);

    /// <summary>
    /// A scenario of one task, unit and track holding the given effects at the given starts.
    /// </summary>
    private Track TrackOf(params (StaticColor Effect, long Start)[] effects)
    {
        var scenario = _scenarios.CreateDefaultScenario();
        var task = new ScenarioTask { Id = _scenarios.GetNewCurrentId() };
        var unit = new Unit { Id = _scenarios.GetNewCurrentId() };
        var track = new Track { Id = _scenarios.GetNewCurrentId() };
        scenario.AddRange([task]);
        task.ChangeSequence(new Dictionary<Unit, long> { { unit, 0L } });
        unit.Add(new TrackMixingInfo(track, index: 0));
        // The effects become dictionary keys, so passing the same effect twice throws.
        track.ChangeSequence(effects.ToDictionary(x => (Effect)x.Effect, x => x.Start));
        _scenarios.AddObjects(scenario);
        return track;
    }

    /// <summary>
    /// Each effect has a fixed 1 by 1 canvas instead of one taken from a raster.
    /// </summary>
    private StaticColor Effect(string name, long totalTicks) => new()
    {
        Id = _scenarios.GetNewCurrentId(), Name = name, UseRasterSizeForCanvas = false, CanvasSize = new IntPoint(1, 1), TotalTicks = totalTicks,
    };

    [Fact]
    public void DetachingAnObjectTwice_IsOneStep_AndUndoPutsItBackUnderItsParent()
    {
        var mast = new LCSceneEntity { Id = 1, Name = "Mast" };
        var arm = new LCSceneEntity { Id = 2, Name = "Arm", Parent = mast };

        // The second detach of the same object merges with the first, so one Undo restores the
        // original parent and leaves nothing to undo.
        _history.Execute(new ResetSceneObjectParent([arm]));
        _history.Execute(new ResetSceneObjectParent([arm]));
        _history.Undo();

        Assert.Same(mast, arm.Parent);
        Assert.False(_history.CanUndo);
    }

    [Fact]
    public void ChangedEffectType_FillsTheOldEffectsSlot_AndUndoRestoresTheOldEffect()
    {
        var red = Effect("Red", 1000);
        var track = TrackOf((red, 0), (Effect("Blue", 1000), 1000));
        var projectManager = ServiceDouble.Create<IProjectManager>();
        var room = new TimelineRoom(_scenarios, projectManager);
        var builder = new HistoryCommandBuilder();
        // Most services are doubles or null, and the room double hands the builder the
        // TimelineRoom; the command lands in that room's history, which is why the undo below goes
        // through room.History rather than _history.
        builder.Init(DispatchProxy.Create<ISelection, EmptySelection>(), projectManager, ServiceDouble.Create<ILayerManager>(), _scenarios,
            new RasterManager(new VersionControlManager()), ServiceDouble.Create<IAddressingManager>(), null!, null,
            new EffectFactory(projectManager, _scenarios), null!, RoomManagerDouble.For(room));

        builder.ChangeEffectType(red);

        var (start, replacement) = track.StartToEntityDictionary.First();
        Assert.NotSame(red, replacement);
        // The replacement takes the old effect's start, 0, and its length, 1000 ticks.
        Assert.Equal((0L, 1000L), (start, replacement.TotalTicks));

        room.History.Undo();

        // Undo puts back the very same instance, with its name and length untouched.
        Assert.Same(red, track.StartToEntityDictionary.First().Value);
        Assert.Equal(("Red", 1000L), (red.Name, red.TotalTicks));
    }

    [Fact]
    public void RemovedEffectBetweenTwoTransitions_LeavesTheNextEffectWhereItWas()
    {
        var (red, blue, white) = (Effect("Red", 1000), Effect("Blue", 1000), Effect("White", 1000));
        // Three 1000-tick effects start at 0, 800 and 1600, so each overlaps the next by 200
        // ticks, and two transitions join them.
        var track = TrackOf((red, 0), (blue, 800), (white, 1600));
        Transition[] transitions = [new(red, blue, 800) { Id = _scenarios.GetNewCurrentId() }, new(blue, white, 800) { Id = _scenarios.GetNewCurrentId() }];
        track.ChangeSequence(null, addTransitions: transitions);
        _scenarios.AddObjects(transitions);

        _history.Execute(new RemoveChildrenInSequence<Effect, Track>(_scenarios, [blue], []));

        // Removing the middle effect leaves white at its own start, 1600, instead of moving it up,
        // and drops both transitions that touched blue.
        Assert.Equal([red, white], track.Entities);
        Assert.Equal(1600, track.GetStartOfPlayItem(white.Id));
        Assert.Empty(track.Transitions);
    }

    [Fact]
    public void SwitchingOnLampsOfWhichOneWasOn_UndoSwitchesOffOnlyTheOther()
    {
        var spot = new LCLamp { Id = 1, Name = "Spot", IsLightOn = true };
        var flood = new LCLamp { Id = 2, Name = "Flood", IsLightOn = false };

        // Only flood actually changes here, so the undo switches flood off and leaves spot on, as
        // it was before.
        _history.Execute(new SwitchLampsOnOff(ServiceDouble.Create<IColorsMap>(), [spot, flood], true));
        _history.Undo();

        Assert.Equal((true, false), (spot.IsLightOn, flood.IsLightOn));
    }
}

/// <summary>
/// A selection that stays empty; other members answer defaults.
/// </summary>
public class EmptySelection : DispatchProxy
{
    /// <summary>
    /// Returned for every read of Objects, so the selection always looks empty.
    /// </summary>
    private readonly List<LCObject> _objects = [];

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        if (targetMethod!.Name == nameof(ISelection.GetPreviewType))
        {
            // Writing into args hands a value back through the third parameter when that parameter
            // is by-reference, so the caller reads a default ClusterTypes.
            args![2] = default(ClusterTypes);
        }
        if (targetMethod.Name == "get_" + nameof(ISelection.Objects))
        {
            return _objects;
        }
        // A value-type return gets its default instance, and a void or reference-type return gets
        // null, so members without an answer do not throw.
        return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
            ? Activator.CreateInstance(targetMethod.ReturnType)
            : null;
    }
}
