using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Entities.Playing
{
    /// <summary>
    /// Tracks laid over each other. Each track is blended onto the tracks above it in the list with
    /// its Opacity; the mixing of a track applies when the next track is blended onto the result.
    /// With AutoSize the unit lasts as long as its longest track, otherwise LocalTotalTicks.
    /// </summary>
    public class Unit : PlayingEntityWithRaster
    {
        public event EventHandler TracksChanged;

        private readonly List<Track> _tracks = new();
        private readonly Dictionary<Track, Mixing> _trackToMixing = new();
        private bool _autoSize = true;
        private long _localTotalTicks = 1000;

        [SaveLoad]
        private int[] _savedTracks { get; set; } = [];

        [SaveLoad]
        private Mixing[] _savedMixings { get; set; } = [];

        #region Properties
        /// <summary>
        /// Tracks in order, the first at the bottom.
        /// </summary>
        public IReadOnlyList<Track> Tracks => _tracks;

        public IReadOnlyDictionary<Track, Mixing> TrackToMixingDictionary => _trackToMixing;

        [SaveLoad]
        public bool AutoSize
        {
            get => _autoSize;
            set
            {
                if (_autoSize == value) return;
                _autoSize = value;
                RaiseTotalTicksChanged();
            }
        }

        /// <summary>
        /// The length of the unit while AutoSize is off.
        /// </summary>
        [SaveLoad]
        public long LocalTotalTicks
        {
            get => _localTotalTicks;
            set
            {
                if (_localTotalTicks == value) return;
                _localTotalTicks = value;
                if (!_autoSize)
                {
                    RaiseTotalTicksChanged();
                }
            }
        }

        public override long TotalTicks => _autoSize
            ? (_tracks.Count == 0 ? 0 : _tracks.Max(x => x.TotalTicks))
            : _localTotalTicks;
        #endregion

        #region Tracks
        /// <summary>
        /// Inserts each track at its index (the end when the index is past it) with its mixing.
        /// </summary>
        public void Add(params TrackMixingInfo[] trackMixingInfos)
        {
            foreach (var info in trackMixingInfos.Where(x => x != null).OrderBy(x => x.Index))
            {
                if (_trackToMixing.ContainsKey(info.Track)) continue;
                var index = Math.Clamp(info.Index, 0, _tracks.Count);
                _tracks.Insert(index, info.Track);
                _trackToMixing[info.Track] = info.Mixing;
                info.Track.Parent = this;
                info.Track.TotalTicksChanged += OnTrackTotalTicksChanged;
            }
            OnTracksChanged();
        }

        public void Remove(params Track[] tracks)
        {
            foreach (var track in tracks)
            {
                if (track == null || !_tracks.Remove(track)) continue;
                _trackToMixing.Remove(track);
                track.TotalTicksChanged -= OnTrackTotalTicksChanged;
            }
            OnTracksChanged();
        }

        /// <summary>
        /// Gives tracks of the unit a new mixing.
        /// </summary>
        public void Change(Dictionary<Track, Mixing> trackToMixing)
        {
            foreach (var (track, mixing) in trackToMixing)
            {
                if (_trackToMixing.ContainsKey(track))
                {
                    _trackToMixing[track] = mixing;
                }
            }
            RequestPreviewUpdate();
            TracksChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Position of a track among the unit's tracks, -1 when none has the id.
        /// </summary>
        public int GetCollectionIndex(int id)
        {
            return _tracks.FindIndex(x => x.Id == id);
        }

        public override List<T> GetAllChildren<T>()
        {
            return _tracks.SelectMany(x => x.GetAllLCObjects<T>()).ToList();
        }

        private void OnTracksChanged()
        {
            TracksChanged?.Invoke(this, EventArgs.Empty);
            if (_autoSize)
            {
                RaiseTotalTicksChanged();
            }
        }

        private void OnTrackTotalTicksChanged(object sender, EventArgs e)
        {
            if (_autoSize)
            {
                RaiseTotalTicksChanged();
            }
        }
        #endregion

        #region Frames
        /// <summary>
        /// The tracks playing at tick, blended in order: the first track's frame takes the next one
        /// with the first track's mixing and the next one's opacity, and so on. Example: tracks A
        /// (Lighten), B (Normal), C: B goes onto A with Lighten, then C onto that with Normal.
        /// </summary>
        public override bool TryGetFrame(long tick, out ScenarioFrame frame, bool calculateDefaultImage, float riseOrFadeLevel)
        {
            frame = null;
            var level = riseOrFadeLevel * GetLevelByRiseAndFade(tick);
            var mixing = Mixing.Normal;
            foreach (var track in _tracks)
            {
                if (!TryGetChildFrame(track, tick, out var trackFrame, calculateDefaultImage, level))
                {
                    continue;
                }
                if (frame == null)
                {
                    frame = trackFrame;
                }
                else if (frame.LampColorsMap != null)
                {
                    frame.Blend(trackFrame, mixing, track.Opacity);
                }
                mixing = _trackToMixing.GetValueOrDefault(track, Mixing.Normal);
            }
            return frame != null;
        }
        #endregion

        #region Clone, SaveLoad
        public override LCObject Clone(BaseLCObjectsManager lcObjectsManager, LCObject parent)
        {
            var clone = new Unit
            {
                Id = lcObjectsManager.GetNewCurrentId(),
                Name = Name,
                Parent = parent as IPlayingEntity,
                _autoSize = _autoSize,
                _localTotalTicks = _localTotalTicks,
            };
            CopyRasterParams(clone);
            var infos = _tracks
                .Select((track, index) => new TrackMixingInfo((Track)track.Clone(lcObjectsManager, clone), _trackToMixing[track], index))
                .ToArray();
            clone.Add(infos);
            return clone;
        }

        public override void Save(string projectFolderPath)
        {
            base.Save(projectFolderPath);
            _savedTracks = _tracks.Select(x => x.Id).ToArray();
            _savedMixings = _tracks.Select(x => _trackToMixing[x]).ToArray();
        }

        /// <summary>
        /// Puts the saved tracks back in their order with their mixing; ids with no loaded track
        /// are dropped.
        /// </summary>
        public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            base.Load(primitives, indexInPrimitives, projectFolderPath);
            var tracksById = primitives.OfType<Track>().GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            var infos = new List<TrackMixingInfo>();
            for (int i = 0; i < _savedTracks.Length; i++)
            {
                if (tracksById.TryGetValue(_savedTracks[i], out var track))
                {
                    var mixing = i < _savedMixings.Length ? _savedMixings[i] : Mixing.Normal;
                    infos.Add(new TrackMixingInfo(track, mixing, infos.Count));
                }
            }
            Add(infos.ToArray());
        }
        #endregion
    }
}
