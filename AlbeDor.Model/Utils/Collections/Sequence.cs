using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Utils.CustomEventArgs;

namespace AlbeDor.Model.Utils.Collections
{
    /// <summary>
    /// A playing entity whose children of type T play one after another on a time line: each child
    /// has a start tick (relative to the start of the sequence), and where two children overlap a
    /// Transition joins them. Units in a ScenarioTask and effects in a Track are sequences.
    /// TotalTicks is the end of the last child and follows every change of the sequence or of a
    /// child's length.
    /// </summary>
    public abstract class Sequence<T> : PlayingEntityWithRaster where T : PlayingEntity
    {
        #region Events
        public event EventHandler<SequenceEventArgs> SequenceChanged;
        #endregion

        #region Fields
        private readonly SortedList<long, T> _startToEntity = new();
        private readonly List<Transition> _transitions = new();
        private List<T> _entities = new();
        #endregion

        #region SaveLoad fields
        /// <summary>
        /// Ids and starts of the children, index by index, and the ids of the transitions; filled by
        /// Save and resolved back to objects by Load.
        /// </summary>
        [SaveLoad]
        private int[] _savedEntities { get; set; } = [];

        [SaveLoad]
        private long[] _savedStarts { get; set; } = [];

        [SaveLoad]
        private int[] _savedTransitions { get; set; } = [];
        #endregion

        #region Public properties
        /// <summary>
        /// Children by their start tick, in order of start.
        /// </summary>
        public IReadOnlyDictionary<long, T> StartToEntityDictionary => _startToEntity;

        /// <summary>
        /// Children in order of start.
        /// </summary>
        public IReadOnlyList<T> Entities => _entities;

        public IReadOnlyList<Transition> Transitions => _transitions;
        #endregion

        #region Public methods
        /// <summary>
        /// Applies one change of the sequence: removals first (children, then transitions), then new
        /// starts of children already in it, then additions. Each argument may be null. An added
        /// child or transition gets this sequence as its parent. Two children may not start at the
        /// same tick (ArgumentException). Updates TotalTicks, then raises SequenceChanged once.
        /// </summary>
        public void ChangeSequence(IEnumerable<KeyValuePair<T, long>> addChildren,
            IEnumerable<KeyValuePair<T, long>> removeChildren = null,
            IEnumerable<Transition> addTransitions = null,
            IEnumerable<Transition> removeTransitions = null,
            IEnumerable<KeyValuePair<T, long>> changeChildStarts = null)
        {
            bool isChangeStartsOnly = true;

            if (removeChildren != null)
            {
                foreach (var (child, _) in removeChildren)
                {
                    if (RemoveFromTimeLine(child))
                    {
                        child.TotalTicksChanged -= OnChildTotalTicksChanged;
                        isChangeStartsOnly = false;
                    }
                }
            }

            if (removeTransitions != null)
            {
                foreach (var transition in removeTransitions)
                {
                    if (_transitions.Remove(transition))
                    {
                        isChangeStartsOnly = false;
                    }
                }
            }

            if (changeChildStarts != null)
            {
                // All moved children leave the time line before any is put back, so a child may
                // take the start another one is leaving.
                var moved = new List<KeyValuePair<T, long>>();
                foreach (var pair in changeChildStarts)
                {
                    if (RemoveFromTimeLine(pair.Key))
                    {
                        moved.Add(pair);
                    }
                }
                foreach (var (child, start) in moved)
                {
                    _startToEntity.Add(start, child);
                }
            }

            if (addChildren != null)
            {
                foreach (var (child, start) in addChildren)
                {
                    _startToEntity.Add(start, child);
                    child.Parent = this;
                    child.TotalTicksChanged += OnChildTotalTicksChanged;
                    isChangeStartsOnly = false;
                }
            }

            if (addTransitions != null)
            {
                foreach (var transition in addTransitions)
                {
                    if (!_transitions.Contains(transition))
                    {
                        _transitions.Add(transition);
                    }
                    transition.Parent = this;
                    isChangeStartsOnly = false;
                }
            }

            _entities = _startToEntity.Values.ToList();
            UpdateTotalTicks();
            SequenceChanged?.Invoke(this, new SequenceEventArgs(isChangeStartsOnly));
        }

        /// <summary>
        /// The start tick of a child, or of a transition (the start of its first item plus its
        /// intersection point); -1 when no child or transition has the id.
        /// </summary>
        public long GetStartOfPlayItem(int id)
        {
            return TryGetPlayItem(id, out _, out long start) ? start : -1;
        }

        /// <summary>
        /// Finds a child or a transition of the sequence by id, with its start tick.
        /// </summary>
        public bool TryGetPlayItem(int id, out IPlayingEntity playingEntity, out long start)
        {
            foreach (var (childStart, child) in _startToEntity)
            {
                if (child.Id == id)
                {
                    playingEntity = child;
                    start = childStart;
                    return true;
                }
            }

            var transition = _transitions.FirstOrDefault(x => x.Id == id);
            if (transition != null
                && TryGetPlayItem(transition.GetFirstItemId(), out _, out long firstStart))
            {
                playingEntity = transition;
                start = firstStart + transition.IntersectionPoint;
                return true;
            }

            playingEntity = null;
            start = -1;
            return false;
        }

        /// <summary>
        /// The transition joining the two children, whichever of them is given first.
        /// </summary>
        public bool TryGetTransition(int firstItemId, int secondItemId, out Transition transition)
        {
            transition = _transitions.FirstOrDefault(x =>
                (x.GetFirstItemId() == firstItemId && x.GetSecondItemId() == secondItemId)
                || (x.GetFirstItemId() == secondItemId && x.GetSecondItemId() == firstItemId));
            return transition != null;
        }

        /// <summary>
        /// Every child with its own descendants, in order of start, then the transitions.
        /// </summary>
        public override List<TChild> GetAllChildren<TChild>()
        {
            var result = _entities.SelectMany(x => x.GetAllLCObjects<TChild>()).ToList();
            result.AddRange(_transitions.OfType<TChild>());
            return result;
        }
        #endregion

        #region Frames
        /// <summary>
        /// The frame of a time line at tick: a child playing at tick gets the tick counted from its
        /// own start (both ends of a child count). Where two children overlap and a transition
        /// leads from the first to the second, the transition mixes their frames over the overlap;
        /// without one the earlier child is shown.
        /// </summary>
        public override bool TryGetFrame(long tick, out ScenarioFrame frame, bool calculateDefaultImage, float riseOrFadeLevel)
        {
            frame = null;
            var current = _startToEntity
                .Where(x => tick >= x.Key && tick <= x.Key + x.Value.TotalTicks && IsPlayable(x.Value))
                .Take(2)
                .ToList();
            if (current.Count == 0)
            {
                return false;
            }

            var level = riseOrFadeLevel * GetLevelByRiseAndFade(tick);
            var (firstStart, first) = current[0];
            if (!first.TryGetFrame(tick - firstStart, out var firstFrame, calculateDefaultImage, level))
            {
                firstFrame = null;
            }
            if (current.Count == 1)
            {
                frame = firstFrame;
                return frame != null;
            }

            var (secondStart, second) = current[1];
            if (!second.TryGetFrame(tick - secondStart, out var secondFrame, calculateDefaultImage, level))
            {
                secondFrame = null;
            }
            var transition = _transitions.FirstOrDefault(x => x.GetFirstItemId() == first.Id && x.GetSecondItemId() == second.Id);
            if (transition != null)
            {
                // Example: the first runs 0..1000 and the second starts at 800, so the overlap is
                // 200; at tick 900 the transition is half way.
                var overlap = first.TotalTicks - (secondStart - firstStart);
                var rel = overlap > 0 ? (float)(tick - secondStart) / overlap : 1f;
                frame = transition.Merge(firstFrame, secondFrame, rel);
            }
            else
            {
                frame = firstFrame ?? secondFrame;
            }
            return frame != null;
        }
        #endregion

        #region Clone
        /// <summary>
        /// Fills target with copies of the children of this sequence, at the same starts, and with
        /// copies of the transitions joining them.
        /// </summary>
        protected void CloneSequence(Sequence<T> target, BaseLCObjectsManager lcObjectsManager)
        {
            var clones = new Dictionary<int, T>();
            var children = new List<KeyValuePair<T, long>>();
            foreach (var (start, child) in _startToEntity)
            {
                var childClone = (T)child.Clone(lcObjectsManager, target);
                clones[child.Id] = childClone;
                children.Add(new KeyValuePair<T, long>(childClone, start));
            }
            var transitions = new List<Transition>();
            foreach (var transition in _transitions)
            {
                if (clones.TryGetValue(transition.GetFirstItemId(), out var first)
                    && clones.TryGetValue(transition.GetSecondItemId(), out var second))
                {
                    var transitionClone = new Transition(first, second, transition.IntersectionPoint)
                    {
                        Id = lcObjectsManager.GetNewCurrentId(),
                        Name = transition.Name,
                        TransitionType = transition.TransitionType,
                    };
                    transitions.Add(transitionClone);
                }
            }
            target.ChangeSequence(children, null, transitions);
        }
        #endregion

        #region ISaveLoad
        public override void Save(string projectFolderPath)
        {
            base.Save(projectFolderPath);
            _savedEntities = _startToEntity.Values.Select(x => x.Id).ToArray();
            _savedStarts = _startToEntity.Keys.ToArray();
            _savedTransitions = _transitions.Select(x => x.Id).ToArray();
        }

        /// <summary>
        /// Puts the saved children back at their starts and the saved transitions back; ids with no
        /// loaded object are dropped.
        /// </summary>
        public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            base.Load(primitives, indexInPrimitives, projectFolderPath);

            var childrenById = primitives.OfType<T>()
                .GroupBy(x => x.Id)
                .ToDictionary(x => x.Key, x => x.First());
            var children = new List<KeyValuePair<T, long>>();
            for (int i = 0; i < _savedEntities.Length && i < _savedStarts.Length; i++)
            {
                if (childrenById.TryGetValue(_savedEntities[i], out var child))
                {
                    children.Add(new KeyValuePair<T, long>(child, _savedStarts[i]));
                }
            }
            var transitions = primitives.OfType<Transition>()
                .Where(x => _savedTransitions.Contains(x.Id))
                .ToList();

            ChangeSequence(children, null, transitions);
        }
        #endregion

        #region Private methods
        private bool RemoveFromTimeLine(T child)
        {
            int index = _startToEntity.IndexOfValue(child);
            if (index < 0)
            {
                return false;
            }
            _startToEntity.RemoveAt(index);
            return true;
        }

        private void OnChildTotalTicksChanged(object sender, EventArgs e)
        {
            UpdateTotalTicks();
        }

        private void UpdateTotalTicks()
        {
            TotalTicks = _startToEntity.Count == 0
                ? 0
                : _startToEntity.Max(x => x.Key + x.Value.TotalTicks);
        }
        #endregion
    }
}
