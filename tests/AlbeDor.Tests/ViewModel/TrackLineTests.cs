/*
 * Tests a scenario timeline track row against a small scenario. One task holds one unit with two
 * tracks: "Lights" has red at 0 and blue at 1000, and "Facade" has white at 0, each effect 1000
 * ticks long. Dropping an effect on a row moves or copies it, and dragging a start border creates
 * or removes an overlap. Each test checks the tracks, the row items and undo through the room
 * history. TimelineRoom installs a fresh history builder, and RoomManagerDouble reports that room
 * as current.
 */
using System.Reflection;
using AlbeDor.CommonEntities;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.Tests.Model.Projects;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// A track row of the scenario timeline: effects dropped on it and borders dragged on it become
/// history commands of the scenario room, as the scenario editor joins them (no scene manager: its
/// engine needs Direct3D; the room holds the scenario manager and its history like ScenarioRoom,
/// whose type filter reads every type of the model, WPF-bound ones included).
/// </summary>
[Collection(nameof(HistoryCommandBuilder))]
public class TrackLineTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with its own scenario
    /// manager, ids and effects.
    /// </summary>
    private readonly ScenarioManager _scenarios = new(new VersionControlManager(), null);
    private readonly Room _room;
    private readonly Track _lights;
    private readonly Track _facade;
    private readonly StaticColor _red;
    private readonly StaticColor _blue;
    private readonly StaticColor _white;

    public TrackLineTests()
    {
        var projectManager = ServiceDouble.Create<IProjectManager>();
        _room = TimelineRoom.WithHistory(_scenarios, projectManager);

        var scenario = _scenarios.CreateDefaultScenario();
        var task = new ScenarioTask { Id = _scenarios.GetNewCurrentId(), Name = "_1" };
        var unit = new Unit { Id = _scenarios.GetNewCurrentId(), Name = "_1" };
        _lights = new Track { Id = _scenarios.GetNewCurrentId(), Name = "Lights" };
        _facade = new Track { Id = _scenarios.GetNewCurrentId(), Name = "Facade" };
        _red = Effect("Red", 1000);
        _blue = Effect("Blue", 1000);
        _white = Effect("White", 1000);
        // Order of assembly: the task goes into the scenario, the unit into the task at 0, the
        // tracks into the unit at indexes 0 and 1, and the effects into the tracks. Only then is
        // the scenario added to the manager.
        scenario.AddRange([task]);
        task.ChangeSequence(new Dictionary<Unit, long> { { unit, 0L } });
        unit.Add(new TrackMixingInfo(_lights, index: 0), new TrackMixingInfo(_facade, index: 1));
        _lights.ChangeSequence(new Dictionary<Effect, long> { { _red, 0L }, { _blue, 1000L } });
        _facade.ChangeSequence(new Dictionary<Effect, long> { { _white, 0L } });
        _scenarios.AddObjects(scenario);
    }

    /// <summary>
    /// A 1×1 canvas that ignores the raster size lets the effects exist without any raster.
    /// </summary>
    private StaticColor Effect(string name, long totalTicks) => new()
    {
        Id = _scenarios.GetNewCurrentId(),
        Name = name,
        UseRasterSizeForCanvas = false,
        CanvasSize = new IntPoint(1, 1),
        TotalTicks = totalTicks,
    };

    [Fact]
    public void DroppedEffect_MovesToTheTrackAfterTheEffectUnderTheDropPoint_AndUndoPutsItBack()
    {
        var facadeLine = new TrackLine(_facade, _scenarios);

        // Trace: tick 500 lies inside white (0 to 1000), so the moved blue is placed right after
        // white, at 1000. Blue leaves Lights, and its parent becomes Facade.
        facadeLine.Drop(_blue, 500, isCopy: false);

        Assert.Equal([_red], _lights.Entities);
        Assert.Equal([_white, _blue], _facade.Entities);
        Assert.Equal(1000, _facade.GetStartOfPlayItem(_blue.Id));
        Assert.Same(_facade, _blue.Parent);
        Assert.Equal([(0L, 1000L), (1000L, 2000L)], facadeLine.TimeLineItems.Select(i => (i.Start, i.Finish)));

        _room.History.Undo();

        Assert.Equal([_red, _blue], _lights.Entities);
        Assert.Equal(1000, _lights.GetStartOfPlayItem(_blue.Id));
        Assert.Equal([_white], _facade.Entities);
        // The row follows the undo as well, dropping back to a single item.
        Assert.Single(facadeLine.TimeLineItems);
    }

    [Fact]
    public void EffectDroppedInTheNextToLastEffect_LandsAfterTheLastEffectThatOverlapsIt()
    {
        var lightsLine = new TrackLine(_lights, _scenarios);
        var blueItem = lightsLine.TimeLineItems.Single(i => i.Id == _blue.Id);
        // Pulling blue's start to 800 keeps its end at 2000, so it overlaps red from 800 to 1000.
        blueItem.Start = 800;
        lightsLine.StopMovingBorder(blueItem, isRight: false, canCreateTransition: true);

        // Tick 500 lies in red, but blue overlaps red's tail and ends at 2000, so white lands at
        // 2000 rather than after red at 1000.
        lightsLine.Drop(_white, 500, isCopy: false);

        Assert.Equal(2000, _lights.GetStartOfPlayItem(_white.Id));
    }

    [Fact]
    public void CopiedEffect_IsANewEffectOfTheScenario_AndTheOriginalStays()
    {
        var facadeLine = new TrackLine(_facade, _scenarios);

        // Tick 2500 is past white's end at 1000, and the copy starts exactly at the drop point.
        facadeLine.Drop(_red, 2500, isCopy: true);

        Assert.Equal([_red, _blue], _lights.Entities);
        // The dictionary's last entry holds the latest start, which is the copy just dropped.
        var (start, copy) = _facade.StartToEntityDictionary.Last();
        Assert.Equal(2500, start);
        Assert.NotSame(_red, copy);
        Assert.Equal(1000, copy.TotalTicks);
        Assert.NotEqual(_red.Name, copy.Name);
        // The copy is registered with the scenario manager under its own id, so it can be looked
        // up like any other object.
        Assert.Same(copy, _scenarios.GetLCObjectById(copy.Id));
    }

    [Fact]
    public void StartBorderDraggedOverThePreviousEffect_MakesATransition_AndDraggedBackRemovesIt()
    {
        var lightsLine = new TrackLine(_lights, _scenarios);
        var blueItem = lightsLine.TimeLineItems.Single(i => i.Id == _blue.Id);

        // Trace: the start moves from 1000 to 800 while the end stays at 2000. The length becomes
        // 1200, and the 800 to 1000 overlap with red becomes a transition at 800.
        blueItem.Start = 800;
        lightsLine.StopMovingBorder(blueItem, isRight: false, canCreateTransition: true);

        var transition = Assert.Single(_lights.Transitions);
        Assert.Equal((_red.Id, _blue.Id, 800L), (transition.GetFirstItemId(), transition.GetSecondItemId(), transition.IntersectionPoint));
        Assert.Same(transition, _scenarios.GetLCObjectById(transition.Id));
        Assert.Equal(800, _lights.GetStartOfPlayItem(_blue.Id));
        Assert.Equal(1200, _blue.TotalTicks);

        // The item is looked up again, since the row may have rebuilt its items after the first
        // drag.
        blueItem = lightsLine.TimeLineItems.Single(i => i.Id == _blue.Id);
        blueItem.Start = 1100;
        // At 1100 the length is 900 and blue no longer overlaps red. The transition leaves the
        // track and is removed from the manager.
        lightsLine.StopMovingBorder(blueItem, isRight: false, canCreateTransition: true);

        Assert.Empty(_lights.Transitions);
        Assert.Null(_scenarios.GetLCObjectById(transition.Id));
        Assert.Equal((1100L, 900L), (_lights.GetStartOfPlayItem(_blue.Id), _blue.TotalTicks));

        // Two undos reverse both drags, restoring the start of 1000 and the length of 1000 with no
        // transition.
        _room.History.Undo();
        _room.History.Undo();

        Assert.Empty(_lights.Transitions);
        Assert.Equal((1000L, 1000L), (_lights.GetStartOfPlayItem(_blue.Id), _blue.TotalTicks));
    }
}

/// <summary>
/// A scenario-type room built with service doubles for layout and mode analysis.
/// </summary>
public class TimelineRoom(ScenarioManager scenarioManager, IProjectManager projectManager)
    : Room(scenarioManager, ServiceDouble.Create<ILayoutManager>(), ServiceDouble.Create<IModeAnalyzer>(), projectManager)
{
    public override Rooms Type => Rooms.Scenario;

    /// <summary>
    /// Makes a new history command builder current, with a new timeline room as its current room,
    /// and returns that room.
    /// </summary>
    public static TimelineRoom WithHistory(ScenarioManager scenarios, IProjectManager projectManager,
        ISelection? selection = null, DocumentationManager? documentation = null)
    {
        var room = new TimelineRoom(scenarios, projectManager);
        // Replaces the static current builder. Because this state is shared, the test classes that
        // use it sit in one collection.
        HistoryCommandBuilder.Current = new HistoryCommandBuilder();
        // Services the tests supply none for are passed as doubles or null. The room manager
        // double makes the builder see this room as its current room.
        HistoryCommandBuilder.Current.Init(selection ?? ServiceDouble.Create<ISelection>(), projectManager, ServiceDouble.Create<ILayerManager>(),
            scenarios, new RasterManager(new VersionControlManager()), ServiceDouble.Create<IAddressingManager>(), documentation!, null,
            new EffectFactory(projectManager, scenarios), null!, RoomManagerDouble.For(room));
        return room;
    }
}

/// <summary>
/// A room manager whose current room is the given room; other members answer defaults.
/// </summary>
public class RoomManagerDouble : DispatchProxy
{
    /// <summary>
    /// Set once by For, right after the proxy is created.
    /// </summary>
    private Room? _room;

    public static IRoomManager For(Room room)
    {
        // DispatchProxy.Create returns an object that implements IRoomManager and derives from
        // RoomManagerDouble. The cast through object reaches its field.
        var manager = Create<IRoomManager, RoomManagerDouble>();
        ((RoomManagerDouble)(object)manager)._room = room;
        return manager;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        // A property getter reaches the proxy as a method named get_ followed by the property
        // name.
        if (targetMethod!.Name == "get_" + nameof(IRoomManager.CurrentRoom))
        {
            return _room;
        }
        // Other value-type members answer their default, such as 0 or false. Void and
        // reference-type members answer null.
        return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
            ? Activator.CreateInstance(targetMethod.ReturnType)
            : null;
    }
}
