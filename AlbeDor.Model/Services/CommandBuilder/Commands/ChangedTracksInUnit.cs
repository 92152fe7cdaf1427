/*
 * Undoable command that changes the track list of a unit. There are three constructors: one
 * removes tracks, one inserts tracks with their mixings, and one changes the mixing of a single
 * track. The other two sets start empty in the private constructor. Execute and Undo pass
 * TrackMixingInfo entries to the unit. While a track is added or removed, every LCObject under
 * that track is registered with, or dropped from, the scenario manager. Only commands that do
 * nothing but change mixings on the same unit can merge.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Utils.Collections;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{

    public class ChangedTracksInUnit: IAppCommand, IGroupable
    {
        private readonly Unit _unit;
        private readonly TrackMixingInfo[] _remove;
        private readonly TrackMixingInfo[] _add;
        private readonly OldNewMapValues<Track, Mixing> _change;
        private readonly ScenarioManager _scenarioManager;

        public ChangedTracksInUnit(Unit unit, List<Track> removeTracks, ScenarioManager scenarioManager)
            : this(unit, scenarioManager)
        {
            var mixingFromUnit = _unit.TrackToMixingDictionary;

            var tracksFromUnit = _unit.Tracks.ToList();
            if (removeTracks == null) return;

            // Each entry records the track's mixing and its position in the unit's current track
            // list. Tracks not found in the unit are skipped, and the array is trimmed to the
            // count that was kept. Example: the unit holds A, B, C, and the removal is A, X, B.
            // The entries become A at 0 and B at 1, and the array is resized to 2.
            int i = 0;
            _remove = new TrackMixingInfo[removeTracks.Count];
            foreach (var track in removeTracks)
            {
                var index = tracksFromUnit.IndexOf(track);
                if (index < 0) continue;

                _remove[i] = new TrackMixingInfo(track, mixingFromUnit[track], index);
                i++;
            }
            Array.Resize(ref _remove, i);
        }

        public ChangedTracksInUnit(Unit unit, Dictionary<Track, Mixing> addTracks, int insertTo, ScenarioManager scenarioManager)
            : this(unit, scenarioManager)
        {
            var countInUnit = _unit.TrackToMixingDictionary.Count;
            if (addTracks == null) return;

            // An out-of-range position is replaced by the end of the unit. The tracks then take
            // consecutive positions in the dictionary's enumeration order. Example: 3 tracks in
            // the unit, insertTo 5 and two new tracks give positions 3 and 4.
            if (insertTo < 0 || insertTo > countInUnit) insertTo = countInUnit;
            int i = 0;
            _add = new TrackMixingInfo[addTracks.Count];

            foreach (var (track, mixing) in addTracks)
            {
                _add[i] = new TrackMixingInfo(track, mixing, insertTo);
                i++;
                insertTo++;
            }
        }

        public ChangedTracksInUnit(Unit unit, Track track, Mixing newMixing, ScenarioManager scenarioManager)
            : this(unit, scenarioManager)
        {
            var mixingFromUnit = _unit.TrackToMixingDictionary;
            // The old mixing is read from the unit now, paired with the new one.
            _change = new() { { track, mixingFromUnit[track], newMixing } };
        }

        /// <summary>
        /// The empty sets let Execute, Undo and the grouping check read the lengths without null
        /// checks.
        /// </summary>
        private ChangedTracksInUnit(Unit unit, ScenarioManager scenarioManager)
        {
            DisplayName = string.Format(UI.Strings.Resources.Cmd_ChangeParallelCollection, unit.Name);
            _unit = unit;
            _scenarioManager = scenarioManager;
            _remove = [];
            _add = [];
            _change = [];
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            // Each public constructor fills only one of the three sets, so each run does one kind
            // of change. Undo runs the inverse of that change, restoring removed tracks at their
            // recorded positions.
            AddTracks(_add);
            RemoveTracks(_remove);
            if (_change.Any()) _unit.Change(_change.ToDictionary(a => a.Key, b => b.Value.New));
        }

        public void Undo()
        {
            RemoveTracks(_add);
            AddTracks(_remove);
            if (_change.Any()) _unit.Change(_change.ToDictionary(a => a.Key, b => b.Value.Old));
        }

        private void AddTracks(TrackMixingInfo[] trackMixingInfos)
        {
            if (trackMixingInfos == null || !trackMixingInfos.Any()) return;

            var listDependent = new List<LCObject>();
            foreach (var trackMixingInfo in trackMixingInfos)
            {
                // The dependent objects are collected before the unit changes, so they can be
                // passed to the scenario manager in one call afterwards.
                listDependent.AddRange(trackMixingInfo.Track.GetAllLCObjects<LCObject>());
            }
            _unit.Add(trackMixingInfos.ToArray());
            _scenarioManager.AddObjects(listDependent.ToArray());
        }

        private void RemoveTracks(TrackMixingInfo[] trackMixingInfos)
        {
            if (trackMixingInfos == null || !trackMixingInfos.Any()) return;

            var listDependent = new List<LCObject>();
            foreach (var trackMixingInfo in trackMixingInfos)
            {
                listDependent.AddRange(trackMixingInfo.Track.GetAllLCObjects<LCObject>());
            }
            _unit.Remove(trackMixingInfos.Select(a => a.Track).ToArray());
            _scenarioManager.RemoveObjects(listDependent.ToArray());
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            // Commands that add or remove tracks never merge. Mixing changes merge only when both
            // commands hold some change and target the same unit id.
            return command is ChangedTracksInUnit c &&
                _unit.Id == c._unit.Id &&
                _remove.Length == 0 && c._remove.Length == 0 &&
                _add.Length == 0 && c._add.Length == 0 &&
                _change.Any() && c._change.Any();
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            if (command is ChangedTracksInUnit c)
            {
                foreach (var (track, pair) in c._change)
                {
                    if (_change.ContainsKey(track))
                    {
                        // A track present in both commands keeps this command's old mixing and
                        // takes the other's new one. For example, A from m1 to m2 merged with A
                        // from m2 to m3 and B from m4 to m5 yields A from m1 to m3 and B from m4
                        // to m5.
                        _change[track] = new Pair<Mixing>(_change[track].Old, pair.New);
                    }
                    else
                    {
                        _change[track] = new Pair<Mixing>(pair.Old, pair.New);
                    }
                }
            }
        }

    }
}
