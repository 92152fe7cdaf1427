/*
 * Undoable command that deletes tracks from the scenario. It detaches each track from its parent
 * unit and removes the tracks, together with all their LCObject descendants, from the scenario
 * manager. The constructor groups the tracks by parent. For each track it records a
 * TrackMixingInfo with the track's mixing entry and its index in the unit's track list. Execute
 * detaches tracks from their units before removing objects, and Undo re-adds the saved infos to
 * the units before re-adding the objects.
 */
using AlbeDor.Global;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class RemoveTracks : IAppCommand
    {
        #region Fields
        private readonly ScenarioManager _scenarioManager;
        private readonly LCObject[] _removeObjects;
        private readonly Dictionary<Unit, TrackMixingInfo[]> _changeUnits;
        #endregion

        public RemoveTracks(ScenarioManager scenarioManager, List<Track> tracks)
        {
            _scenarioManager = scenarioManager;
            // The display name uses the first track's name, so the list must not be empty; First
            // throws on an empty list.
            DisplayName = string.Format(Resources.Cmd_RemoveObject, tracks.First().Name);

            // Descendants are collected first and the tracks themselves are appended after them,
            // giving a single array for both removal and restore.
            var allLCObjectInObject = tracks.SelectMany(x => x.GetAllChildren<LCObject>()).ToList();
            allLCObjectInObject.AddRange(tracks);
            _removeObjects = allLCObjectInObject.ToArray();

            _changeUnits = new Dictionary<Unit, TrackMixingInfo[]>();
            foreach (var parentGroup in tracks.GroupBy(x => x.Parent))
            {
                // Every track's parent is expected to be a Unit. The null-forgiving operator only
                // silences the compiler and does no check.
                Unit currentUnit = (parentGroup.Key as Unit)!;
                var currentTrackMixingInfos = new TrackMixingInfo[parentGroup.Count()];

                int i = 0;
                // The track list is copied before indexing, so each recorded index is the track's
                // position at construction time. For example, in a unit holding [A, B, C],
                // removing B records index 1.
                var tracksInUnit = currentUnit.Tracks.ToList();
                var currentMixing = currentUnit.TrackToMixingDictionary;

                foreach (var track in parentGroup)
                {
                    int trackIndex = tracksInUnit.IndexOf(track);

                    // A track that is not in its parent's list is skipped without advancing i, so
                    // it gets no mixing info.
                    if (trackIndex < 0)
                        continue;

                    // The dictionary indexer requires every found track to have a mixing entry; a
                    // missing key throws KeyNotFoundException.
                    currentTrackMixingInfos[i] = new TrackMixingInfo(track, currentMixing[track], trackIndex);
                    i++;
                }

                _changeUnits[currentUnit] = currentTrackMixingInfos;
            }
        }

        #region IAppCommand
        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            // Only the Track references are passed to Remove. The saved mixing and index data stay
            // in _changeUnits for Undo.
            _changeUnits.ForEach(x => x.Key.Remove(x.Value.Select(b=>b.Track).ToArray()));
            _scenarioManager.RemoveObjects(_removeObjects);
        }

        public void Undo()
        {
            _changeUnits.ForEach(x => x.Key.Add(x.Value));
            _scenarioManager.AddObjects(_removeObjects);
        }
        #endregion
    }
}
