/*
 * Undoable command that sets a track's opacity and restores the level read at construction.
 * Changes for the same track, matched by Id, can be merged; the merged command keeps this
 * instance's starting level and takes the other command's target level.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeTrackOpacity : IAppCommand, IGroupable {
    readonly Track _playingEntity;
	readonly float _oldLevel;
	float _newLevel;

	public ChangeTrackOpacity(Track playingEntity, float newLevel) {
		DisplayName = Resources.Opacity;
		_playingEntity = playingEntity;
		_newLevel = newLevel;
		// Read before Execute, so the command must be built while the track still holds the level
		// to return to.
		_oldLevel = playingEntity.Opacity;
	}

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute( ) {
		_playingEntity.Opacity = _newLevel;
    }

    public void Undo( ) {
		_playingEntity.Opacity = _oldLevel;
 	}

    public bool CanGroupWithPrevious(IAppCommand command) {
        var objFromOldState = command as ChangeTrackOpacity;
        return objFromOldState is not null && objFromOldState._playingEntity.Id == _playingEntity.Id;
    }

    public void GroupWithPrevious(IAppCommand command) {
        var objFromOldState = command as ChangeTrackOpacity;
        if(objFromOldState is not null) {
            _newLevel = objFromOldState._newLevel;
        }
    }
}
