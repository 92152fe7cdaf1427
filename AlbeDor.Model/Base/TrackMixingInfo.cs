/*
 * Immutable pairing of a track with its blend mode and an index. Mixing defaults to Normal and the
 * index to 0.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects.Enums;

namespace AlbeDor.Model.Base
{
    public class TrackMixingInfo
    {
        public TrackMixingInfo(Track track, Mixing mixing = Mixing.Normal, int index = 0)
        {
            Track = track;
            Mixing = mixing;
            Index = index;
        }

        public Track Track { get; }
        public Mixing Mixing { get; }
        public int Index { get; }
    }
}
