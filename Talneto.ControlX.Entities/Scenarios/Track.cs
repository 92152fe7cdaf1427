/*
 * A track plays its children along a timeline and, where two children overlap, merges their frames
 * through a Transition found by their Ids, either by cross-mixing or by fading through black.
 * Opacity is used by the owning Unit when blending tracks together. Duration is cached on first
 * read.
 */
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Scenarios.Effects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talneto.ControlX.Entities.Scenarios
{
    public class Track : ScenarioItem
    {
        private float _opacity;
        private List<Transition> _transitions;

        public List<Transition> Transitions
        {
            get { return _transitions; }
            set
            {
                if (_transitions != value)
                {
                    _transitions = value;
                    OnPropertyChanged(nameof(Transitions));
                }
            }
        }

        public float Opacity
        {
            get { return _opacity; }
            set
            {
                // Changes of 0.01 or less are ignored, so the value stays and no change is raised.
                if (Math.Abs(_opacity - value) > 0.01)
                {
                    _opacity = value;
                    OnPropertyChanged(nameof(Opacity));
                }
            }
        }

        private long _duration = -1;
        public override long Duration
        {
            get
            {
                if (_duration == -1)
                {
                    // The end of the last item minus the track's own start; for example StartAt
                    // 100 and a last item at 400 lasting 200 give 500. An empty track gives 0.
                    _duration = (Items.LastOrDefault()?.StartAt + Items.LastOrDefault()?.Duration) - StartAt ?? 0;
                }
                return _duration;
            }
            set
            {
            }
        }

        public Track()
        {
            _transitions = new List<Transition>();
        }

        public override bool TryGetFrame(long tick, out ScenarioFrame frame, float riseFadeLevel)
        {
            frame = null;

            List<ScenarioItem> currentItems = GetCurrentItems(tick);

            if (currentItems.Count == 0)
            {
                return false;
            }

            float currentLevel = riseFadeLevel * GetLevelByRiseAndFade(tick - StartAt);

            // A single current item is called directly with its local tick, without merging.
            if(currentItems.Count == 1)
            {
                currentItems[0].TryGetFrame(tick - currentItems[0].StartAt, out frame, currentLevel);
                return frame != null;
            }

            List<ScenarioFrame> frames = new List<ScenarioFrame>();
            foreach (ScenarioItem item in currentItems)
            {
                if (tick - item.StartAt >= 0 && item.TryGetFrame(tick - item.StartAt, out ScenarioFrame itemFrame, currentLevel))
                {
                    frames.Add(itemFrame);
                }
            }
            // Only the first two frames are merged, and the result is written into frames[0],
            // which becomes the track's frame.
            if (frames.Count > 1)
            {
                MergeByTransition(currentItems[0], currentItems[1], frames[0], frames[1], tick);
            }
            if (frames.Count > 0)
            {
                frame = frames[0];
            }
            return frame != null;
        }

        private void MergeByTransition(ScenarioItem effect1, ScenarioItem effect2, ScenarioFrame first, ScenarioFrame second, long tick)
        {
            // With no matching transition the first frame is returned unchanged.
            Transition transition = Transitions.Find(x => x.From == effect1.Id && x.To == effect2.Id);
            if (transition != null)
            {
                // For example effect1 at 0 lasting 1000 and effect2 at 800 give an overlap of 200;
                // at tick 900, rel = 100/200 = 0.5.
                float overlap = effect1.Duration - (effect2.StartAt - effect1.StartAt);
                float rel = (tick - effect2.StartAt) / overlap;
                switch (transition.TransitionType)
                {
                    case TransitionType.Mixing:
                        Mixing(first, second, rel);
                        break;
                    case TransitionType.Fading:
                        Fading(first, second, rel);
                        break;
                }
            }
        }

        private static void Mixing(ScenarioFrame first, ScenarioFrame second, float rel)
        {
           TrackExtension.LerpFromTo(first.ColorsByLamp, second.ColorsByLamp, rel);
        }

        private static void Fading(ScenarioFrame first, ScenarioFrame second, float rel)
        {
            // The first half of the overlap darkens the outgoing frame; the second half brightens
            // the incoming one from black. For example rel 0.75 gives a from-black step of 0.5.
            if (rel <= 0.5)
            {
                TrackExtension.LerpToBlack(first.ColorsByLamp, rel * 2);
            }
            else
            {
                TrackExtension.LerpFromBlack(second.ColorsByLamp, (rel - 0.5f) * 2);
                // The incoming colors replace the outgoing dictionary so that the caller, which
                // returns first, shows the incoming frame.
                first.ColorsByLamp = second.ColorsByLamp;
            }
        }
    }
}
