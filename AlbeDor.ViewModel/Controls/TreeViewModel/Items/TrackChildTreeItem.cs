/*
 * Presents an effect or transition on a track and orders sibling items by their start tick on that
 * track. The owning track is cached at construction, refreshed by OnParentChanged and cleared on
 * unsubscribe. Once it is cleared, comparison returns false.
 */
using System;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Interfaces;
using AlbeDor.ViewModel.Enums;
using AlbeDor.Model.Utils.CustomEventArgs;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items;

public class TrackChildTreeItem : PlayingEntityTreeItem, ITreeItemComparable
{
    private readonly bool _isTransition;
    private Track _parent;

    protected TrackChildTreeItem(Track parent, PlayingEntity playingEntity, FilterType filterType) : base(
        playingEntity, TreeIcons.Effect, filterType)
    {
        // The protected constructor serves derived items, and a null track makes construction
        // fail.
        _parent = parent ?? throw new Exception();
    }

    public TrackChildTreeItem(Transition obj, FilterType filterType) : this((Track)obj.Parent, obj, filterType)
    {
        // Marks the item as a transition, which makes CanCopy and CanCut false and changes how
        // equal starts are ordered.
        _isTransition = true;
    }

    public override bool CanCopy => !_isTransition;

    public override bool CanCut => CanCopy;

    public override bool TryCompareTo(ITreeItemComparable item, out int result)
    {
        result = 0;
        TrackChildTreeItem objItem;
        if (_parent == null || ParentId != item.ParentId || (objItem = item as TrackChildTreeItem) == null) return false;

        var myPlay = _parent.GetStartOfPlayItem(Id);
        var otherPlay = _parent.GetStartOfPlayItem(objItem.Id);

        // The item with the earlier start sorts first. For equal starts a transition sorts before
        // an effect: with starts 40 and 40 and this item a transition, the result is -1.
        if (myPlay < otherPlay)
        {
            result = -1;
        }
        else if (myPlay > otherPlay)
        {
            result = 1;
        }
        else if (_isTransition)
        {
            result = -1;
        }
        else if (objItem._isTransition)
        {
            result = 1;
        }

        return true;
    }

    protected override void OnParentChanged()
    {
        if (Context is IPlayingEntity entity && (entity.Parent as Track) is { } parent)
        {
            _parent = parent;
            return;
        }

        // Thrown when the context is not a playing entity or its parent is not a Track.
        throw new ArgumentNullException("TrackChildTreeItem: parent is null");
    }

    public override void UnsubscribeFromAllEvents()
    {
        base.UnsubscribeFromAllEvents();
        _parent = null;
    }
}
