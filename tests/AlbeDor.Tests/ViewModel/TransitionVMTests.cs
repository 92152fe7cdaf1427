using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Utils;
using AlbeDor.Tests.Model.Projects;
using AlbeDor.ViewModel.PropertyGridItems;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// A transition's duration typed in its property panel, on a track of 1000-tick effects that
/// overlap their neighbours by 200 ticks: lengthening it pulls the later effects earlier, but never
/// so far that three effects play at once.
/// </summary>
[Collection(nameof(HistoryCommandBuilder))]
public class TransitionVMTests
{
    private readonly ScenarioManager _scenarios = new(new VersionControlManager(), null);
    private readonly Track _track = new();
    private readonly List<StaticColor> _effects = [];
    private readonly List<Transition> _transitions = [];

    public TransitionVMTests()
    {
        var projectManager = ServiceDouble.Create<IProjectManager>();
        TimelineRoom.WithHistory(_scenarios, projectManager);
        _track.Id = _scenarios.GetNewCurrentId();
    }

    private void Chain(int count)
    {
        for (int i = 0; i < count; i++)
        {
            _effects.Add(new StaticColor
            {
                Id = _scenarios.GetNewCurrentId(), Name = $"_{i}", UseRasterSizeForCanvas = false, CanvasSize = new IntPoint(1, 1), TotalTicks = 1000,
            });
        }
        _track.ChangeSequence(_effects.Select((x, i) => KeyValuePair.Create((Effect)x, i * 800L)));
        for (int i = 1; i < count; i++)
        {
            _transitions.Add(new Transition(_effects[i - 1], _effects[i], 800) { Id = _scenarios.GetNewCurrentId() });
        }
        _track.ChangeSequence(null, addTransitions: _transitions);
    }

    [Fact]
    public void LengthenedTransition_StopsWhereTheNextTransitionWouldReachTheFirstEffect()
    {
        Chain(3);

        new TransitionVM<Transition>(_transitions[0]).Duration = 0.9f;

        // The third effect may start no earlier than 100 ticks after the first one ends (1000).
        Assert.Equal((700L, 1100L), (_transitions[0].TotalTicks, _track.GetStartOfPlayItem(_effects[2].Id)));
    }

    [Fact]
    public void LengthenedTransition_AfterAnotherTransition_StopsWhereItWouldReachTheEffectBefore()
    {
        Chain(4);

        new TransitionVM<Transition>(_transitions[1]).Duration = 0.9f;

        // The third effect may start no earlier than 100 ticks after the first one ends (1000).
        Assert.Equal((700L, 1100L), (_transitions[1].TotalTicks, _track.GetStartOfPlayItem(_effects[2].Id)));
    }
}
