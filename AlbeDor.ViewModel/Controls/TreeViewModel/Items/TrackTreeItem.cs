/*
 * Presents a track inside a unit as a tree node that accepts effects by drag and by paste. It
 * sorts among sibling tracks by its index in the unit and creates new effects through a
 * type-choice dialog. Drops and pastes go through AddEntitiesToTrackCmd with the track's
 * TotalTicks as the position, while new effects go through HistoryCommandBuilder. The unit is
 * cached at construction and refreshed by OnParentChanged. The SequenceChanged subscription is
 * released in UnsubscribeFromAllEvents.
 */
using System;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Interfaces;
using AlbeDor.ViewModel.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items;

public class TrackTreeItem : PlayingEntityWithRasterTreeItem, IDrag, IDrop, IPasteEntity
{
    private readonly AddEntitiesToTrackCmd _addEntitiesToTrackCmd;
    /// <summary>
    /// Owning unit, read by TryCompareTo and replaced by OnParentChanged.
    /// </summary>
    private Unit _parent;
    private readonly Track _track;
    private readonly IScenarioPlayer _scenarioPlayer;
    private readonly ScenarioManager _scenarioManager;
    private readonly IInteractionService _interactionService;

    public TrackTreeItem(Track item, FilterType filterType, ScenarioManager scenarioManager, IScenarioPlayer scenarioPlayer, IInteractionService interactionService) : base(item, TreeIcons.Track,
        filterType)
    {
        // A track must belong to a Unit, and anything else makes construction fail.
        _parent = (item.Parent as Unit) ?? throw new Exception();
        _scenarioPlayer = scenarioPlayer;
        _scenarioManager = scenarioManager;
        _interactionService = interactionService;
        _addEntitiesToTrackCmd = new AddEntitiesToTrackCmd(scenarioManager);
        _track = item;
        _track.SequenceChanged += OnSequenceChanged;
    }

    public override bool EnableAddColumn => true;

    public override bool CanCopy => true;

    public override bool CanCut => CanCopy;

    public override string DisplayName => "Track " + _track.Name;

    public bool CanDrag(bool isCopy)
    {
        return true;
    }

    public bool CanDrop(object entity, bool isCopy)
    {
        // Only effects can be dropped. Copies are always accepted, while moving an effect is
        // refused when it already sits on this track.
        if (entity is Effect eff)
        {
            if (isCopy) return true;
            return eff.Parent != _track;
        }
        return false;
    }

    public bool CanPaste(LCObject[] entities, bool isCopy)
    {
        // A move of entities already on this track is refused.
        if (!isCopy && entities.Any(a => a.ParentId == _track.Id)) return false;

        // With more than one entity on the track, transitions may be pasted along with effects;
        // otherwise only effects are accepted. For example, pasting an effect and a transition
        // onto a track with one entity fails, while onto a track with two it succeeds. An empty
        // array yields true.
        if (_track.Entities.Count > 1)
        {
            return entities.All(a => a is Effect || a is Transition);
        }

        if (entities.All(a => a is Effect))
        {
            return true;
        }

        return false;
    }

    public void Drop(object tree, bool isCopy, string prefix)
    {
        // The dropped object is wrapped in a one-element array and added at the track's current
        // TotalTicks.
        _addEntitiesToTrackCmd.Execute(_track, [(LCObject)tree], _track.TotalTicks, isCopy);
    }

    public void Paste(LCObject[] entities, bool isCopy)
    {
        // Null or empty input is ignored before the position is read.
        if (entities == null || !entities.Any()) return;
        var ticks = _track.TotalTicks;
        _addEntitiesToTrackCmd.Execute(_track, entities, ticks, isCopy);
    }

    public override bool TryCompareTo(ITreeItemComparable item, out int result)
    {
        result = 0;
        TrackTreeItem objItem;
        if (ParentId != item.ParentId || (objItem = item as TrackTreeItem) == null) return false;

        // Indices 0 and 3 in the unit's collection give -1 for the first track, and equal indices
        // leave 0.
        var myIndex = _parent.GetCollectionIndex(Id);
        var objIndex = _parent.GetCollectionIndex(objItem.Id);

        if (myIndex > objIndex)
        {
            result = 1;
        }
        else if (myIndex < objIndex)
        {
            result = -1;
        }

        return true;
    }

    public override void UnsubscribeFromAllEvents()
    {
        _track.SequenceChanged -= OnSequenceChanged;
        base.UnsubscribeFromAllEvents();
    }

    protected override void OnParentChanged()
    {
        if (Context is IPlayingEntity entity && (entity.Parent as Unit) is { } parent)
        {
            _parent = parent;
            return;
        }

        throw new ArgumentNullException("TrackTreeItem: parent is null");
    }

    protected override void CreateChild(object obj)
    {
        // Running playback is stopped before the track is edited.
        if (_scenarioPlayer.IsPlay) _scenarioPlayer.Stop(true);
        // The StaticColor is the starting effect handed to the dialog, named through GetNewName
        // with this track's id.
        var eff = new StaticColor
        {
            Parent = _track,
            Name = _scenarioManager.GetNewName(string.Empty, _track.Id)
        };
        _interactionService.ShowChangeEffectType(eff, eff =>
        {
            // The callback adds the effect it receives, which may differ from the StaticColor
            // created above. Nothing is added unless the dialog invokes the callback.
            HistoryCommandBuilder.Current.AddEffect(_track, eff);
        });
    }

    private void OnSequenceChanged(object sender, SequenceEventArgs e)
    {
        // Only sequence changes limited to start positions reorder the child effects.
        if (e.IsChangeStartsOnly) ChangeChildrenOrder();
    }
}
