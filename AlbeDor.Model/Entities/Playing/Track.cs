using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Utils.Collections;
using System;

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
            CloneSequence(clone, lcObjectsManager);
            return clone;
        }
    }
}
