/*
 * Moves a group of timeline items between rows (masters) and along the time axis while the pointer
 * drags, and shifts the other item groups of the target row out of the way as it goes.
 * StartDragging takes the group out of its master and records its original start and span. Each
 * DragPath call then either regroups a newly entered row and pushes groups right, or slides groups
 * by the dragged span within the same row. StopDragging places the group next to at most one
 * overlapped group and hands it back to a master via Drop or Move. CancelDragging restores every
 * shifted group and returns the dragged items to their starting row.
 */
using AlbeDor.Global;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline
{
    internal class DragDropManager : IDragDropManager
    {
        public DragDropManager(IRuler ruler)
        {
            _ruler = ruler;
            // Arrays use reference equality as dictionary keys, so an entry matches only the exact
            // group array built by GetIntersectionItems.
            _movedItems = new Dictionary<TimelineItemControl[], long>();
            SetDefaultValues();
        }

        /// <summary>
        /// Holds -1 whenever no drag is active, because SetDefaultValues resets it.
        /// </summary>
        public int CurrentDraggingRow
        {
            get { return _draggingRow; }
        }

        public void UpdateMasters(List<Timeline> masters)
        {
            _masters = masters;
        }

        public TimelineItemControl[] GetDrag()
        {
            return _draggingItems;
        }

        public bool AnyDrag()
        {
            return _draggingItems != null;
        }

        /// <summary>
        /// Does nothing when selPath is null or row is past the last master; otherwise it removes
        /// the selected group from its master and begins tracking it.
        /// </summary>
        public void StartDragging(int row, long selTime, TimelineItemControl selPath)
        {
            if (selPath == null || _masters.Count <= row)
                return;

            var master = _masters[row];
            _draggingItems = master.GetIntersectItems(selPath).ToArray();

            if (_draggingItems.Length == 0)
                return;

            _prevTime = _ruler.ValidateTime(selTime);
            _startDraggingTime = _prevTime;
            _currentDraggingTime = _prevTime;
            _startDraggingRow = row;
            _fixStart = _draggingItems[0].Start;
            // Example: items spanning 1000–1400 and 1400–2000 give a start of 1000 and a duration
            // of 1000.
            _fixDuration = _draggingItems.Last().Finish - _draggingItems[0].Start;
            // Removing the dragged items first keeps them out of the row grouping built on the
            // next line.
            _draggingItems.ForEach(item => master.Remove(item));
            _draggingRow = row;
            _intersectionItems = GetIntersectionItems();
        }

        /// <summary>
        /// A final DragPath brings the dragged items up to the release point before MovePath
        /// commits them. The state is reset on every path, including when MovePath itself cancels.
        /// </summary>
        public void StopDragging(int row, long time)
        {
            if (_draggingItems != null)
            {
                DragPath(row, time);

                // A row of -1 or one past the last master cannot receive the items, so the drag is
                // undone.
                if (_draggingRow != -1 && _draggingRow < _masters.Count)
                    MovePath(_masters[_draggingRow].Id);
                else
                    CancelDragging();

                SetDefaultValues();
            }
        }

        /// <summary>
        /// Shifted groups are restored first, and only then are the dragged items re-added to the
        /// row they came from.
        /// </summary>
        public void CancelDragging()
        {
            if (_draggingItems != null)
            {
                CancelMovingItems();
                _masters[_startDraggingRow].Add(_draggingItems);
                _masters[_startDraggingRow].CancelMove();
                SetDefaultValues();
            }
        }

        public void DragPath(int row, long time)
        {
            if (!AnyDrag())
                return;

            // Times pass through the ruler before use, so the jitter test compares adjusted
            // values.
            time = _ruler.ValidateTime(time);

            // Moves smaller than 100 time units against the last recorded time are ignored to
            // avoid re-layout on tiny pointer jitter, unless the pointer changed row.
            if (Math.Abs(_prevTime - time) < 100 && _draggingRow == row)
                return;

            _currentDraggingTime = time;
            _prevTime = time;

            // With a single master, a change of row is treated as a move within the same row.
            if (_draggingRow != row && _masters.Count == 1)
                row = _draggingRow;

            if (_draggingRow != row)
            {
                _draggingRow = row;
                // Shifts must be undone before regrouping, because the new group arrays would no
                // longer match the keys in _movedItems.
                CancelMovingItems();
                _intersectionItems = GetIntersectionItems();
                DragToTheNewRow();
            }
            else
                MoveInTheSameRow();
        }

        /// <summary>
        /// Overlap of two closed spans, so touching ends count. Example: a group at 0–500 and a
        /// drag at 500–900 intersect.
        /// </summary>
        private bool IsItemsIntersectWithDrag(TimelineItemControl[] path)
        {
            var a = path[0].Start;
            var b = path.Last().Finish;
            var c = _draggingItems[0].Start;
            var d = _draggingItems.Last().Finish;
            return a <= c && b >= c || a <= d && b >= d || a >= c && b <= d || a <= c && b >= d;
        }

        /// <summary>
        /// Сдвиг происходит в момент перетаскивания
        /// </summary>
        private void DragToTheNewRow()
        {
            UpdateStartAndFinishInDraggingItem();
            var centerDrag = _draggingItems[0].Start + (_draggingItems.Last().Finish - _draggingItems[0].Start) / 2f;
            var intersectionItems = _intersectionItems.OrderBy(a => a.First().Start).ToList();
            // Back in the starting row to the right of the original position: groups between the
            // old slot and the drag's center slide left by the dragged span.
            if (_draggingRow == _startDraggingRow && _draggingItems[0].Start >= _fixStart)
            {
                var beginCollection = intersectionItems.SkipWhile(a => a.Last().Finish <= _fixStart).TakeWhile(a => a[0].Start + (a.Last().Finish - a[0].Start) / 2f < centerDrag).ToList();
                foreach (var path in beginCollection)
                    UpdateStartFinishOfIntersectionItems(path, _fixDuration, false);
            }
            else
            {
                // Groups whose center lies right of the drag's center are the ones that may need
                // pushing right.
                var collection = intersectionItems.Where(a => a[0].Start + (a.Last().Finish - a[0].Start) / 2f > centerDrag).ToList();

                if (collection.Count == 0)
                    return;

                int index = intersectionItems.IndexOf(collection[0]);
                long shift = 0;

                // If the group just before the first pushed one overlaps the drag's start, or the
                // drag starts before 0, that amount is added to the first push only.
                if (index > 0 && intersectionItems[index - 1].Last().Finish >= _draggingItems[0].Start)
                    shift = intersectionItems[index - 1].Last().Finish - _draggingItems[0].Start;
                else if (_draggingItems[0].Start < 0)
                    shift = -_draggingItems[0].Start;

                var prevPath = _draggingItems;
                for (int i = 0; i < collection.Count; i++)
                {
                    var path = collection.ElementAt(i);
                    // Example: if the previous span ends at 1500 and this group starts at 1200, it
                    // moves by 300. A negative value means it is already clear, so the chain
                    // stops.
                    long put = prevPath.Last().Finish - path.First().Start + shift;
                    shift = 0;

                    if (put < 0)
                        break;

                    UpdateStartFinishOfIntersectionItems(path, put);
                    prevPath = path;
                }
            }
        }

        private void MoveInTheSameRow()
        {
            if (_draggingItems.Length == 0)
                return;

            var prevDrag = _draggingItems[0].Start;
            UpdateStartAndFinishInDraggingItem();

            if (_intersectionItems.Count == 0 || _draggingItems[0].Start == prevDrag)
                return;

            // The first argument passed below is the new center and the second is the center at
            // the previous position. Groups whose centers fall between them shift by the dragged
            // span, against the direction of the move.
            var isInPositive = _draggingItems[0].Start > prevDrag;
            var newCenterDrag = prevDrag + _fixDuration / 2;
            var oldCenter = _draggingItems[0].Start + (_draggingItems.Last().Finish - _draggingItems[0].Start) / 2f;

            if (isInPositive)
                MoveToTheLeftSide(oldCenter, newCenterDrag);
            else
                MoveToTheRightSide(oldCenter, newCenterDrag);
        }

        /// <summary>
        /// Сдвиг происходит в момент перетаскивания
        /// </summary>
        private void UpdateStartFinishOfIntersectionItems(TimelineItemControl[] coll, long shift, bool isPlus = true)
        {
            // Only the first shift records the original start, so CancelMovingItems can undo any
            // number of later shifts.
            if (!_movedItems.ContainsKey(coll))
                _movedItems[coll] = coll.First().Start;

            if (isPlus)
                foreach (var item in coll)
                {
                    item.Start += shift;
                    item.Finish += shift;
                }
            else
                foreach (var item in coll)
                {
                    item.Start -= shift;
                    item.Finish -= shift;
                }
        }

        private void MoveToTheRightSide(float centerDrag, float oldCenterDrag)
        {
            var ques = _intersectionItems.OrderBy(a => a.First().Start)
               .SkipWhile(a => a.First().Start + (a.Last().Finish - a.First().Start) / 2f < centerDrag)
               .TakeWhile(a => a.First().Start + (a.Last().Finish - a.First().Start) / 2f < oldCenterDrag).ToList();

            foreach (var path in ques)
                UpdateStartFinishOfIntersectionItems(path, _fixDuration);
        }

        private void MoveToTheLeftSide(float centerDrag, float oldCenterDrag)
        {
            var ques = _intersectionItems.OrderBy(a => a.First().Start)
               .SkipWhile(a => a.First().Start + (a.Last().Finish - a.First().Start) / 2f < oldCenterDrag)
               .TakeWhile(a => a.First().Start + (a.Last().Finish - a.First().Start) / 2f < centerDrag).ToList();

            foreach (var path in ques)
                UpdateStartFinishOfIntersectionItems(path, _fixDuration, false);
        }

        /// <summary>
        /// Each group moves back by the gap between its current first start and the recorded start,
        /// then the record is cleared.
        /// </summary>
        private void CancelMovingItems()
        {
            foreach (var val in _movedItems)
            {
                var item = val.Key;
                long start = val.Value;
                long diff = item[0].Start - start;

                foreach (var path in item)
                {
                    path.Start -= diff;
                    path.Finish -= diff;
                }
            }

            _movedItems.Clear();
        }

        private void UpdateStartAndFinishInDraggingItem()
        {
            // Example: start 1000, grab at 5000 and pointer at 5300 give a new start of 1300, and
            // every dragged item moves by the same difference.
            long newStart = _fixStart + (_currentDraggingTime - _startDraggingTime);
            long diff = newStart - _draggingItems[0].Start;
            _draggingItems.ForEach(item =>
            {
                item.Start += diff;
                item.Finish += diff;
            });
        }

        /// <summary>
        /// Consecutive children are joined into one group while each starts before the previous one
        /// ends. A child starting at or after that finish opens a new group.
        /// </summary>
        private List<TimelineItemControl[]> GetIntersectionItems()
        {
            var intersectItems = new List<TimelineItemControl[]>();

            if (_draggingRow >= 0 && _masters.Count > _draggingRow && _masters[_draggingRow].HasChildren)
            {
                var children = _masters[_draggingRow].Children;
                if (children.Count != 0)
                {
                    var prevPath = children.ElementAt(0);
                    var path = new List<TimelineItemControl>(children.Count) { prevPath };

                    for (int i = 1; i < children.Count; i++)
                    {
                        var currentPath = children.ElementAt(i);

                        if (currentPath.Start >= prevPath.Finish)
                        {
                            intersectItems.Add(path.ToArray());
                            path = new List<TimelineItemControl>(children.Count);
                        }

                        path.Add(currentPath);
                        prevPath = currentPath;
                    }

                    intersectItems.Add(path.ToArray());
                }
            }

            return intersectItems;
        }

        /// <summary>
        /// More than one overlapped group cancels the drop. With exactly one, the items go just
        /// before it, or just after it if that slot is taken or below 0. If both slots are taken,
        /// the drop is cancelled.
        /// </summary>
        private void MovePath(int id)
        {
            TimelineItemControl[] p = null;

            foreach (var path in _intersectionItems)
            {
                if (IsItemsIntersectWithDrag(path))
                {
                    if (p == null)
                        p = path;
                    else
                    {
                        CancelDragging();
                        return;
                    }
                }
            }

            if (p != null && p.Length > 0)
            {
                long newFinish = p.First().Start;
                long newStart = newFinish - _fixDuration;

                var ques = _intersectionItems.OrderBy(a => a.First().Start).ToList();
                // A slot is taken when any group, in start order, ends after newStart and begins
                // before newFinish.
                if (ques.SkipWhile(a => a.Last().Finish <= newStart).TakeWhile(a => a.First().Start < newFinish).ToList().Count > 0 || newStart < 0)
                {
                    newStart = p.Last().Finish;
                    newFinish = newStart + _fixDuration;

                    if (ques.SkipWhile(a => a.Last().Finish <= newStart).TakeWhile(a => a.First().Start < newFinish).ToList().Count > 0)
                    {
                        CancelDragging();
                        return;
                    }
                }

                long diff = newStart - _draggingItems[0].Start;
                _draggingItems.ForEach(item =>
                {
                    item.Start += diff;
                    item.Finish += diff;
                });
            }
            else
            {
                UpdateStartAndFinishInDraggingItem();
                // Without any overlap the items follow the pointer but are clamped to start at 0.
                if (_draggingItems[0].Start < 0)
                {
                    long diff = -_draggingItems[0].Start;
                    _draggingItems.ForEach(item =>
                    {
                        item.Start += diff;
                        item.Finish += diff;
                    });
                }
            }

            // A row change goes through Drop on the starting master, with the target id and the
            // target row's children.
            if (_startDraggingRow != _draggingRow)
            {
                _masters[_startDraggingRow].Add(_draggingItems);
                _masters[_startDraggingRow].Drop(_draggingItems, id, _masters[_draggingRow].Children);
            }
            else
            {
                // Releasing at the original start in the same row is treated as no move.
                if (_fixStart == _draggingItems[0].Start)
                {
                    CancelDragging();
                    return;
                }
                _masters[_startDraggingRow].Add(_draggingItems);
                _masters[_startDraggingRow].Move();
            }
        }

        /// <summary>
        /// Clears the record of shifted groups and marks the manager idle. The constructor calls
        /// it, so AnyDrag is false from the start.
        /// </summary>
        private void SetDefaultValues()
        {
            _movedItems.Clear();
            _draggingItems = null;
            _startDraggingRow = -1;
            _draggingRow = -1;
        }

        private readonly IRuler _ruler;
        private readonly Dictionary<TimelineItemControl[], long> _movedItems;

        private long _startDraggingTime;
        private int _startDraggingRow;
        private long _currentDraggingTime;

        private TimelineItemControl[] _draggingItems;
        private int _draggingRow;
        private List<Timeline> _masters;
        private List<TimelineItemControl[]> _intersectionItems;
        /// <summary>
        /// Start and span of the dragged group when the drag began. Later positions are computed
        /// from these, not by adding up steps.
        /// </summary>
        private long _fixStart;
        private long _fixDuration;
        /// <summary>
        /// Last time accepted by the jitter filter in DragPath.
        /// </summary>
        private long _prevTime;
    }
}
