using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using System;
using System.Collections.Generic;

namespace AlbeDor.Model.Entities.Playing
{
    /// <summary>
    /// Joins two neighbouring items of a sequence that overlap: the second starts IntersectionPoint
    /// ticks after the first, and over the overlap the picture passes from the first to the
    /// second. Mixing cross-fades the two; Fading goes through black. The transition's own length
    /// is the overlap.
    /// </summary>
    public class Transition : PlayingEntity
    {
        public event EventHandler TransitionTypeChanged;

        private IPlayingEntity _firstItem;
        private IPlayingEntity _secondItem;
        [SaveLoad]
        private int _firstItemId;
        [SaveLoad]
        private int _secondItemId;
        private long _intersectionPoint;
        private TransitionType _transitionType;

        /// <summary>
        /// For loading; the items are found again by their ids.
        /// </summary>
        public Transition()
        {
        }

        public Transition(IPlayingEntity firstItem, IPlayingEntity secondItem, long intersectionPoint)
        {
            _firstItem = firstItem;
            _secondItem = secondItem;
            _firstItemId = firstItem?.Id ?? 0;
            _secondItemId = secondItem?.Id ?? 0;
            _intersectionPoint = intersectionPoint;
        }

        /// <summary>
        /// Start of the second item, counted from the start of the first.
        /// </summary>
        [SaveLoad]
        public long IntersectionPoint
        {
            get => _intersectionPoint;
            set
            {
                if (_intersectionPoint == value) return;
                _intersectionPoint = value;
                RaiseTotalTicksChanged();
            }
        }

        [SaveLoad]
        public TransitionType TransitionType
        {
            get => _transitionType;
            set => SetAndRaise(ref _transitionType, value, TransitionTypeChanged);
        }

        /// <summary>
        /// The overlap: from the start of the second item to the end of the first.
        /// </summary>
        public override long TotalTicks => Math.Max(0, (_firstItem?.TotalTicks ?? 0) - _intersectionPoint);

        public int GetFirstItemId() => _firstItem?.Id ?? _firstItemId;

        public int GetSecondItemId() => _secondItem?.Id ?? _secondItemId;

        /// <summary>
        /// Plays the overlap alone: tick 0 is the start of the second item.
        /// </summary>
        public override bool TryGetFrame(long tick, out ScenarioFrame frame, bool calculateDefaultImage, float riseOrFadeLevel)
        {
            frame = null;
            if (_firstItem == null || _secondItem == null)
            {
                return false;
            }
            var level = riseOrFadeLevel * GetLevelByRiseAndFade(tick);
            var hasFirst = _firstItem.TryGetFrame(_intersectionPoint + tick, out var first, calculateDefaultImage, level);
            var hasSecond = _secondItem.TryGetFrame(tick, out var second, calculateDefaultImage, level);
            var total = TotalTicks;
            var rel = total > 0 ? (float)tick / total : 1f;
            frame = Merge(hasFirst ? first : null, hasSecond ? second : null, rel);
            return frame != null;
        }

        /// <summary>
        /// The picture rel (0 to 1) of the way from the first item's frame to the second's. Where
        /// only one frame is there, it is taken as it is.
        /// </summary>
        public ScenarioFrame Merge(ScenarioFrame first, ScenarioFrame second, float rel)
        {
            if (first == null || second == null)
            {
                return first ?? second;
            }
            rel = Math.Clamp(rel, 0f, 1f);
            switch (TransitionType)
            {
                case TransitionType.Fading:
                    // The first half darkens the first item to black, the second half raises the
                    // second item from black; at rel 0.5 the output is black.
                    if (rel <= 0.5f)
                    {
                        first.LerpToBlack(rel * 2);
                        return first;
                    }
                    second.LerpFromBlack((rel - 0.5f) * 2);
                    return second;
                default:
                    first.LerpToMap1(second, rel);
                    return first;
            }
        }

        public override LCObject Clone(BaseLCObjectsManager lcObjectsManager, LCObject parent)
        {
            var clone = new Transition(_firstItem, _secondItem, _intersectionPoint)
            {
                Id = lcObjectsManager.GetNewCurrentId(),
                Name = Name,
                Parent = parent as IPlayingEntity,
                _transitionType = _transitionType,
                _firstItemId = _firstItemId,
                _secondItemId = _secondItemId,
            };
            CopyPlayingParams(clone);
            return clone;
        }

        public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            base.Load(primitives, indexInPrimitives, projectFolderPath);
            foreach (var item in primitives)
            {
                if (item is not PlayingEntity entity || entity == this) continue;
                if (_firstItem == null && entity.Id == _firstItemId) _firstItem = entity;
                else if (_secondItem == null && entity.Id == _secondItemId) _secondItem = entity;
            }
        }
    }
}
