/*
 * Undoable change of one playing entity's fade time, a long value, that keeps the fade time read
 * at construction for undo. Changes to the entity with the same Id can merge into one step.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangePlayingEntityFadeTime : IAppCommand, IGroupable
{
    private readonly PlayingEntity _playingEntity;
    private readonly long _oldDuration;
    private long _newDuration;

    public ChangePlayingEntityFadeTime(PlayingEntity playingEntity, long newDuration)
    {
        DisplayName = Resources.Cmd_ChangeFadeTimeDuration;
        _playingEntity = playingEntity;
        _newDuration = newDuration;
        // Read once, here, so merging later commands never moves the value Undo restores.
        _oldDuration = playingEntity.FadeTime;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _playingEntity.FadeTime = _newDuration;
    }

    public void Undo()
    {
        _playingEntity.FadeTime = _oldDuration;
    }

    public bool CanGroupWithPrevious(IAppCommand command)
    {
        return command is ChangePlayingEntityFadeTime c && c._playingEntity.Id == _playingEntity.Id;
    }

    public void GroupWithPrevious(IAppCommand command)
    {
        // A command of another type is ignored rather than causing a failure.
        if (command is ChangePlayingEntityFadeTime c) _newDuration = c._newDuration;
    }
}
