/*
 * Drags timeline items on one row: either one border of an item is dragged to resize it, or a set
 * of items is slid along the row, optionally pushing neighbours aside. TryStartMoving records the
 * row, the moving items, the neighbours that may be pushed and the starting positions. MoveBorder
 * then applies each new cursor time as an offset from those recorded values, and StopMovingBorder
 * hands the result to the row, or asks it to cancel, and clears the state. UpdateMasters must be
 * called before TryStartMoving, because the row is looked up by index in that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Mathematics;
using AlbeDor.Global;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline;

internal class MoveManager : IMoveManager
{
    private readonly long _minEffectDuration = Global.Helper.MinEffectDuration;
    private readonly long _minTransitionDuration = 100;
    
    private IRuler _ruler;
    private Timeline _parent;
    
    /// <summary>
    /// Items being moved; null whenever no move is active, which is what AnyMove tests.
    /// </summary>
    private TimelineItemControl[] _original;
    /// <summary>
    /// Cursor time when the move began; each new position is the recorded start or finish plus the
    /// time minus this value.
    /// </summary>
    private long _startMovingTime;
    /// <summary>
    /// Last time that was actually applied, not the last mouse event.
    /// </summary>
    private long _prevTime;
    private bool _isLeftSide;
    private bool _isRightSide;
    /// <summary>
    /// Row limits for the dragged border, used to clamp a resize.
    /// </summary>
    private long _minValue;
    private long _maxValue;
    /// <summary>
    /// Start of the first and finish of the last moving item as they were when the move began.
    /// </summary>
    private long _fixStart;
    private long _fixFinish;
    
    /// <summary>
    /// The shift routines assume these neighbours come in ascending order of start.
    /// </summary>
    private IEnumerable<TimelineItemControl> _pushedLeftItems;
    private IEnumerable<TimelineItemControl> _pushedRightItems;
    
    private bool _isPushing;
    
    private List<Timeline> _masters;
    
    public MoveManager(IRuler ruler) =>
        _ruler = ruler;
    
    public bool IsMoveRightSide => _isRightSide;
    public bool IsMoveLeftSide => _isLeftSide;

    public bool AnyMove() => _original != null;

    public void UpdateMasters(List<Timeline> masters) => _masters = masters;

    public TimelineItemControl[] GetMoving() => _original;

    /// <summary>
    /// Returns false without changing state when there is no item, or when an item's body is
    /// grabbed without pushing; a body drag only works in pushing mode.
    /// </summary>
    public bool TryStartMoving(long selTime, int row, TimelineItemControl movePath, bool isPushing)
    {
        if (movePath == null) return false;
        
        var master = _masters[row];
        var isLeft = TimelineItemControl.IsMouseAboveLeftBorder(_ruler.GetScreenX(movePath.Start), _ruler.GetScreenX(selTime));
        var isRight = TimelineItemControl.IsMouseAboveRightBorder(_ruler.GetScreenX(movePath.Finish), _ruler.GetScreenX(selTime));
        var items = master.Children;
        // If another item spans the grabbed border, pushing is turned off and the border is
        // resized within the row's limits instead.
        if ((isLeft && HasTransition(items, movePath.Start)) || (isRight && HasTransition(items, movePath.Finish)))
            isPushing = false;

        List<TimelineItemControl> intersect;
        if (isPushing)
        {
            // When pushing, a border drag moves just that item, while a body drag moves the whole
            // set the row reports as intersecting it.
            if (isLeft || isRight)
                intersect = new List<TimelineItemControl> { movePath };
            else
                intersect = master.GetIntersectItems(movePath);
        }
        else
        {
            if (!isLeft && !isRight) return false;
            intersect = new List<TimelineItemControl> { movePath };
        }
        
        _parent = master;

        if (isLeft)
        {
            // Only items ending at or before the moving start can be pushed to the left.
            _pushedLeftItems = isPushing ? items.Where(a => a.Finish <= intersect.First().Start).ToArray() : Array.Empty<TimelineItemControl>();
            _pushedRightItems = Array.Empty<TimelineItemControl>();
            _parent.CalculateMinMaxForStart(intersect.First(), out _minValue, out _maxValue);
            _prevTime = intersect.First().Start;
        }
        else if (isRight)
        {
            _pushedRightItems = isPushing ? items.Where(a => a.Start >= intersect.Last().Finish).ToArray() : Array.Empty<TimelineItemControl>();
            _pushedLeftItems = Array.Empty<TimelineItemControl>();
            _parent.CalculateMinMaxForFinish(intersect.Last(), out _minValue, out _maxValue);
            _prevTime = intersect.Last().Finish;
        }
        else
        {
            // The left query stays lazy and is re-read on each move, so it sees the items in their
            // current positions. The right set is fixed when the move starts.
            _pushedLeftItems = items.Where(a => a.Start < intersect.First().Start);
            _pushedRightItems = items.Where(a => a.Start >= intersect.Last().Finish).ToArray();
            // The cursor start is rounded down to a multiple of 100, e.g. 1234 becomes 1200.
            _prevTime = selTime - selTime % 100;
        }

        _isPushing = isPushing;
        _isLeftSide = isLeft;
        _isRightSide = isRight;
        _original = intersect.ToArray();
        _startMovingTime = _prevTime;
        _fixStart = intersect.First().Start;
        _fixFinish = intersect.Last().Finish;
        
        return true;
    }

    public void MoveBorder(long time)
    {
        if (!AnyMove())
            return;
        time = _ruler.ValidateTime(time);

        // Moves of less than 100 from the last applied time are dropped; because _prevTime only
        // changes when a move is applied, slow drags still add up until they cross that step.
        if (Math.Abs(_prevTime - time) < 100)
            return;
        
        // Without pushing, a resize just clamps the border into the row limits; with pushing, the
        // body-drag routines run with changeDuration set so only the grabbed border moves.
        if (_isLeftSide)
        {
            if (!_isPushing)
                _original.First().Start = LCMath.Clamped(time, _minValue, _maxValue);
            else MoveToLeftSide(time, true);
        }
        else if (_isRightSide)
        {
            if (!_isPushing)
                _original.Last().Finish = LCMath.Clamped(time, _minValue, _maxValue);
            else MoveToRightSide(time, true);
        }
        else
        {
            // A body drag picks its direction by comparing with the last applied time.
            if (time > _prevTime)
                MoveToRightSide(time, false);
            else
                MoveToLeftSide(time, false);
        }

        _prevTime = time;
    }
    
    public void StopMovingBorder(bool isCancel)
    {
        if (!AnyMove()) return;
        
        if (isCancel)
            _parent.CancelMove();
        else _parent.StopMovingBorder(_original[0], !_isLeftSide, !_isPushing);
        
        // Clearing _original ends the move, so later MoveBorder and StopMovingBorder calls return
        // at once.
        _original = null;
        _pushedLeftItems = null;
        _pushedRightItems = null;
        _parent = null;
    }

    private void MoveToLeftSide(long time, bool changeDuration)
    {
        ValidateStart(ref time, out var newStart);
        // Positive when the target start lies left of where the first item is now.
        var shiftToLeft = _original.First().Start - newStart;
        // Nothing to push: a resize sets the start, capped at _maxValue, while a body drag heading
        // right returns without moving.
        if (shiftToLeft <= 0)
        {
            if (changeDuration)
            {
                _original.First().Start = Math.Min(newStart, _maxValue);
            }

            return;
        }
        
        var groups = GetIntersectItemsAndEmptySpaceBeforeThem(_pushedLeftItems);
        var emptySpace = groups.Sum(a => a.Value);
        // The shift is capped by the total free space to the left, so pushing stops once every gap
        // down to time 0 is closed.
        if (shiftToLeft > emptySpace)
            shiftToLeft = emptySpace;
        RemoveNotMovingItems(groups, shiftToLeft);

        var oldFinish = _original.Last().Finish;
        long shift = 0;
        // Each run moves by the sum of the gaps used up to and including its own. Example: A at
        // 0–100 (flush with zero, so dropped), B at 300–400 and moving item O at 500–600 give runs
        // B (gap 200) and O (gap 100); a shift of 150 trims B's gap to 50, so B goes to 250–350
        // and O to 350–450, touching B.
        foreach (var pair in groups)
        {
            var current = pair.Key;
            shift += pair.Value;
            current.ForEach(a =>
            {
                a.Start -= shift;
                a.Finish -= shift;
            });
        }

        if (changeDuration)
        {
            // For a resize the item keeps its old finish, so only its start moves left and it
            // grows.
            _original.Last().Finish = oldFinish;
        }
    }

    private void MoveToRightSide(long time, bool changeDuration)
    {
        var newFinish = _fixFinish + time - _startMovingTime;
        // Target is not past the current finish: a resize sets it, but not below _minValue; a body
        // drag returns without moving.
        if (newFinish <= _original.Last().Finish)
        {
            if (changeDuration)
            {
                _original.Last().Finish = Math.Max(newFinish, _minValue);
            }

            return;
        }
        
        if (!changeDuration)
        {
            var shiftToRight = newFinish - _original.Last().Finish;
            foreach (var item in _original)
            {
                item.Start += shiftToRight;
                item.Finish += shiftToRight;
            }
        }
        else _original.Last().Finish = newFinish;

        // Each pushed item that now overlaps the previous moved group is shifted by the overlap,
        // together with the following items chained to it by touching or overlapping. Example:
        // finish now 520, pushed C 500–550, D 550–600, E 700–800: C and D move 20 to 520–570 and
        // 570–620; E starts after 620, so the loop stops.
        IEnumerable<TimelineItemControl> prevItems = _original;
        for (var i = 0; i < _pushedRightItems.Count(); i++)
        {
            var item = _pushedRightItems.ElementAt(i);
            var shiftToRight = prevItems.Last().Finish - item.Start;
            // The first item not overlapped ends the cascade; items after it are not examined.
            if (shiftToRight <= 0)
                break;

            var group = new List<TimelineItemControl>(_pushedRightItems.Count()) { item };
            for(var g = i + 1; g < _pushedRightItems.Count(); g++)
            {
                if (_pushedRightItems.ElementAt(g).Start > group.Last().Finish)
                {
                    break;
                }
                group.Add(_pushedRightItems.ElementAt(g));
            }
            group.ForEach(a =>
            {
                a.Start += shiftToRight;
                a.Finish += shiftToRight;
            });

            // Skip the items already shifted as part of this group.
            i += group.Count - 1;
            prevItems = group;
        }
    }

    /// <summary>
    /// Splits the pushed items plus the moving items into runs with no gap inside them, each keyed
    /// by the run and valued by the empty space just before it. A leading run with zero gap is
    /// removed, since it is either empty or flush against time 0 and cannot move left.
    /// </summary>
    private Dictionary<List<TimelineItemControl>, long> GetIntersectItemsAndEmptySpaceBeforeThem(IEnumerable<TimelineItemControl> pushedItems)
    {
        var runs = new Dictionary<List<TimelineItemControl>, long> { [new List<TimelineItemControl>()] = 0 };
        long prev = 0;
        foreach (var item in pushedItems)
        {
            if (item.Start - prev > 0)
            {
                runs[new List<TimelineItemControl>()] = item.Start - prev;
            }

            runs.Last().Key.Add(item);
            prev = item.Finish;
        }

        if (_original.First().Start - prev > 0)
        {
            runs[new List<TimelineItemControl>()] = _original.First().Start - prev;
        }
        
        // The moving items always join the last run, whether or not a gap precedes them.
        runs.Last().Key.AddRange(_original);
        if (runs.First().Value == 0)
        {
            runs.Remove(runs.First().Key);
        }

        return runs;
    }

    /// <summary>
    /// Walks runs from the right, adding up their gaps until the shift is covered; runs further
    /// left are dropped, and the leftmost kept run gets only the remainder of its gap, so it moves
    /// just enough.
    /// </summary>
    private static void RemoveNotMovingItems(Dictionary<List<TimelineItemControl>, long> groups, long shiftToLeft)
    {
        long emptySpaceSum = 0;
        for (var i = groups.Count - 1; i >= 0; i--)
        {
            var emptySpace = groups.ElementAt(i).Value;
            if (emptySpaceSum + emptySpace >= shiftToLeft)
            {
                for (var j = 0; j < i; j++)
                {
                    groups.Remove(groups.First().Key);
                }
                
                groups[groups.First().Key] = shiftToLeft - emptySpaceSum;
                return;
            }
            emptySpaceSum += emptySpace;
        }
    }
    
    private void ValidateStart(ref long time, out long newStart)
    {
        // Start follows the cursor offset; a negative result is set to 0, and time is rewritten to
        // match.
        newStart = _fixStart + time - _startMovingTime;
        if (newStart < 0)
        {
            time = -_fixStart;
            newStart = 0;
        }
    }
    
    /// <summary>
    /// True when some item strictly spans the tick, e.g. an item at 100–300 for tick 200; an item
    /// only starting or ending at the tick does not count.
    /// </summary>
    private static bool HasTransition(IEnumerable<TimelineItemControl> line, long tick) => line.Any(a => a.Start < tick && a.Finish > tick);
}
