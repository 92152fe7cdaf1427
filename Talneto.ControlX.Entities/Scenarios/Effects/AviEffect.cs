/*
 * Plays video frames as a scenario effect: DoGetFrame asks Buffer for the frame at the given tick
 * and scales it by the rise/fade level, and Stop passes on to the buffer.
 */
using Talneto.ControlX.Entities.ImportProjects;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Utils;

namespace Talneto.ControlX.Entities.Scenarios.Effects
{
    public class AviEffect : Effect
    {
        public BufferAviEffect Buffer { get; set; }

        public int FromFrame { get; set; }

        public int ToFrame { get; set; }

        public bool FitToRaster { get; set; }

        public float VideoRate { get; set; }

        public int VideoMaxFrame { get; set; }

        public float VideoDuration { get; set; }

        public int VideoWidth { get; set; }

        public int VideoHeight { get; set; }

        protected override bool DoGetFrame(long tick, out ScenarioFrame frame, float riseOrFadeLevel)
        {
            frame = null;
            // No frame is produced when Buffer is null or has nothing for this tick; frame stays
            // null and false is returned.
            if (Buffer != null && Buffer.TryGetFrameFromFile(tick, out frame))
            {
                if (!LCMath.NearEqual(riseOrFadeLevel, 1.0f))
                {
                    frame.Multiply(riseOrFadeLevel);
                }
            }
            return frame != null;
        }

        public override void Stop()
        {
            Buffer?.Stop();
        }
    }
}
