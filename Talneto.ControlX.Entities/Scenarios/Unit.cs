/*
 * Plays its child tracks together and blends their frames into one, each track with its own mixing
 * type and opacity. Duration is that of the longest child, cached on first read.
 */
using Talneto.ControlX.Entities.Scenarios.Effects;
using System.Collections.Generic;
using System.Linq;

namespace Talneto.ControlX.Entities.Scenarios
{
    public class Unit : ScenarioItem
    {
        /// <summary>
        /// Keyed by child item Id; items without an entry use MixingType.Normal.
        /// </summary>
        private Dictionary<int, MixingType> _trackMixings;

        public Dictionary<int, MixingType> TrackMixings { get => _trackMixings; set => _trackMixings = value; }

        private long _duration = -1;
        public override long Duration
        {
            get
            {
                if (_duration == -1)
                {
                    _duration = Items.Select(x => x.Duration).DefaultIfEmpty(0L).Max();
                }

                return _duration;
            }
            set
            {
            }
        }

        public Unit()
        {
            _trackMixings = new Dictionary<int, MixingType>();
        }

        public override bool TryGetFrame(long tick, out ScenarioFrame frame, float riseFadeLevel)
        {
            List<ScenarioItem> currentItems = GetCurrentItems(tick);
            List<(MixingType mixing, ScenarioFrame frame, float opacity)> frames = new List<(MixingType, ScenarioFrame, float)>();
           
            float currentLevel = riseFadeLevel * GetLevelByRiseAndFade(tick - StartAt);
            foreach (ScenarioItem item in currentItems)
            {
                if (item.TryGetFrame(tick, out ScenarioFrame itemFrame, currentLevel))
                {
                    MixingType mix = TrackMixings.GetValueOrDefault(item.Id, MixingType.Normal);
                    frames.Add((mix, itemFrame, (item as Track).Opacity));
                }
            }

            frame = frames.Count > 0 ? MixFrames(frames) : null;
            return frame != null;
        }

        private static ScenarioFrame MixFrames(List<(MixingType mixing, ScenarioFrame frame, float opacity)> frames)
        {
            // The first frame is the base and is changed in place. Each later frame is blended
            // with the mixing type of the frame before it and its own opacity: for tracks A, B, C,
            // B goes onto A with A's mixing and B's opacity, then C with B's mixing and C's
            // opacity.
            MixingType mixing = frames.FirstOrDefault().mixing;
            ScenarioFrame frame = frames.FirstOrDefault().frame;
            for (int i = 1; i < frames.Count; i++)
            {
                frame = frame.Blend(frames[i].frame, mixing, frames[i].opacity);
                mixing = frames[i].mixing;
            }

            return frame;
        }
    }
}
