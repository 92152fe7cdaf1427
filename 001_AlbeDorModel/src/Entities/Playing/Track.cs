using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Entities.Playing
{
    /// <summary>
    /// A time line of effects inside a unit. The unit lays its tracks over each other, each with
    /// its Opacity and mixing.
    /// </summary>
    public class Track : Sequence<Effect>
    {
        public event EventHandler OpacityChanged;

        private float _opacity = 1f;

        [SaveLoad]
        public float Opacity
        {
            get => _opacity;
            set => SetAndRaise(ref _opacity, value, OpacityChanged);
        }

        /// <summary>
        /// Copies the track with copies of its effects at the same starts, and of the transitions
        /// between them.
        /// </summary>
        public override LCObject Clone(BaseLCObjectsManager lcObjectsManager, LCObject parent)
        {
            var clone = new Track
            {
                Id = lcObjectsManager.GetNewCurrentId(),
                Name = Name,
                Parent = parent as IPlayingEntity,
                _opacity = _opacity,
            };
            CopyRasterParams(clone);
            CloneSequence(this, clone, lcObjectsManager);
            return clone;
        }

        /// <summary>
        /// Fills target with copies of the children of source, at the same starts, and with copies
        /// of the transitions joining them.
        /// </summary>
        internal static void CloneSequence<T>(Sequence<T> source, Sequence<T> target, BaseLCObjectsManager lcObjectsManager) where T : PlayingEntity
        {
            var clones = new Dictionary<int, T>();
            var children = new List<KeyValuePair<T, long>>();
            foreach (var (start, child) in source.StartToEntityDictionary)
            {
                var childClone = (T)child.Clone(lcObjectsManager, target);
                clones[child.Id] = childClone;
                children.Add(new KeyValuePair<T, long>(childClone, start));
            }
            var transitions = new List<Transition>();
            foreach (var transition in source.Transitions)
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
    }
}
