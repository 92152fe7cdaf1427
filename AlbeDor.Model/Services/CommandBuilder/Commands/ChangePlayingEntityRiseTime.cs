/*
 * Undoable change of one playing entity's rise time, a long value, that keeps the rise time read
 * at construction for undo. Changes to the entity with the same Id can merge into one step.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangePlayingEntityRiseTime : IAppCommand, IGroupable
{
    private readonly PlayingEntity _playingEntity;
    private readonly long _oldDuration;
    private long _newDuration;

    public ChangePlayingEntityRiseTime(PlayingEntity playingEntity, long newDuration)
    {
        DisplayName = Resources.Cmd_ChangeRiseTimeDuration;
        _playingEntity = playingEntity;
        _newDuration = newDuration;
        // Read once, here, so merging never moves the value Undo restores.
        _oldDuration = playingEntity.RiseTime;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _playingEntity.RiseTime = _newDuration;
    }

    public void Undo()
    {
        _playingEntity.RiseTime = _oldDuration;
    }

    public bool CanGroupWithPrevious(IAppCommand command)
    {
        return command is ChangePlayingEntityRiseTime c && c._playingEntity.Id == _playingEntity.Id;
    }

    public void GroupWithPrevious(IAppCommand command)
    {
        // This is a direct cast: unlike the dimming and fade commands, a command of another type
        // throws here, so CanGroupWithPrevious must be checked first.
        _newDuration = ((ChangePlayingEntityRiseTime) command)._newDuration;
    }
}
