/*
 * A timed playback entity that can sit under a parent and exposes its total ticks and its rise and
 * fade times. It also tries to produce a frame for a given tick and raises change events.
 */
using AlbeDor.Model.Base;

namespace AlbeDor.Model.Interfaces
{
    public interface IPlayingEntity
    {
        event EventHandler TotalTicksChanged;
        event EventHandler RiseTimeChanged;
        event EventHandler FadeTimeChanged;
        event EventHandler UpdateRequested;

        int Id { get; }

        long TotalTicks { get; }

        IPlayingEntity Parent { get; set; }

        bool TryGetFrame(long tick, out ScenarioFrame frame,
            bool calculateDefaultImage, float riseOrFadeLevel);

        long RiseTime { get; set; }
        long FadeTime { get; set; }
    }
}
