/*
 * Adds a track to the Unit passed as the command parameter; any other parameter does nothing. The
 * track is built with the unit as parent, a fresh id and a generated name. It is then attached to
 * the unit with Normal mixing, added as a scenario object and selected, all in one history
 * container whose caption includes the track's name.
 */
using System.Collections.Generic;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Commands
{
    class AddNewTrackCmd : CustomCommand
    {
        private readonly ScenarioManager _scenarioManager;

        public AddNewTrackCmd(ScenarioManager scenarioManager)
        {
            _scenarioManager = scenarioManager;
        }

        public override void Execute(object parameter)
        {
            if (parameter is Unit unit)
            {
                var track = this.CreateTrack(unit);
                HistoryCommandBuilder.Current.OpenContainer();
                HistoryCommandBuilder.Current.AddTracksToUnit(unit, new Dictionary<Track, Mixing>() { { track, Mixing.Normal } });
                HistoryCommandBuilder.Current.AddScenarioObjects([track]);
                HistoryCommandBuilder.Current.SelectObjects(new[] { track });
                HistoryCommandBuilder.Current.CloseContainer(string.Format(Resources.Cmd_AddTrack, track.Name));
            }
        }

        private Track CreateTrack(Unit unit)
        {
            var track = new Track();
            track.Parent = unit;
            track.Id = _scenarioManager.GetNewCurrentId();
            // The name is generated within the unit's scope, because the unit id is passed along
            // with an empty base name.
            track.Name = _scenarioManager.GetNewName(string.Empty, unit.Id);
            return track;
        }
        
    }
}
