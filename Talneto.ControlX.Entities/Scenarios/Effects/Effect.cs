/*
 * Base for leaf effects that draw colors directly: TryGetFrame is sealed and hands straight to
 * DoGetFrame, and GetScenarioFrame gives subclasses a per-lamp color buffer sized from the raster.
 * The buffer is built once and reused until Stop drops it.
 */
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Lamps;
using System.Collections.Generic;

namespace Talneto.ControlX.Entities.Scenarios.Effects
{
    public abstract class Effect : ScenarioItem
    {
        /// <summary>
        /// Lamp Id to one color slot per pixel; every frame from GetScenarioFrame wraps this same
        /// dictionary, so its arrays are shared between calls.
        /// </summary>
        private Dictionary<int, CompositeColor[]> _storedFrame;

        protected abstract bool DoGetFrame(long tick, out ScenarioFrame frame, float riseOrFadeLevel);
        /// <summary>
        /// Effects always take their parent's raster; assignments are ignored.
        /// </summary>
        public override bool UseParentRaster { get { return true; } set { } }

        public override long Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        protected int RasterWidth => Raster?.Width ?? 0;

        protected int RasterHeight => Raster?.Height ?? 0;

        public sealed override bool TryGetFrame(long tick, out ScenarioFrame frame, float riseFadeLevel)
        {
            return DoGetFrame(tick, out frame, riseFadeLevel);
        }
        protected ScenarioFrame GetScenarioFrame()
        {
            if (_storedFrame == null && Raster != null)
            {
                _storedFrame = new Dictionary<int, CompositeColor[]>(Raster.Lamps.Count);
                foreach (Lamp lamp in Raster.Lamps)
                {
                    _storedFrame.Add(lamp.Id, new CompositeColor[lamp.PixelsCount]);
                }
            }
            return _storedFrame != null ? new ScenarioFrame(_storedFrame) : null;
        }
        public override void Stop()
        {
            _storedFrame = null;
        }
    }
}
