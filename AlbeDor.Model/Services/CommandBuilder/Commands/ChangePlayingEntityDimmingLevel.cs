/*
 * Undoable change of one playing entity's dimming level that keeps the level read at construction
 * for undo. Consecutive changes to the entity with the same Id can merge.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangePlayingEntityDimmingLevel : IAppCommand, IGroupable
{
    private readonly PlayingEntity _playingEntity;
    private readonly float _oldLevel;
    private float _newLevel;

    public ChangePlayingEntityDimmingLevel(PlayingEntity playingEntity, float newLevel)
    {
        DisplayName = Resources.Dimming;
        _playingEntity = playingEntity;
        _newLevel = newLevel;
        // The snapshot is taken once, here, so after grouping Undo still returns to this command's
        // original level.
        _oldLevel = playingEntity.DimmingLevel;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _playingEntity.DimmingLevel = _newLevel;
    }

    public void Undo()
    {
        _playingEntity.DimmingLevel = _oldLevel;
    }

    public bool CanGroupWithPrevious(IAppCommand command)
    {
        return command is ChangePlayingEntityDimmingLevel c && c._playingEntity.Id == _playingEntity.Id;
    }

    public void GroupWithPrevious(IAppCommand command)
    {
        // A command of another type is ignored here rather than causing a failure.
        if (command is ChangePlayingEntityDimmingLevel c) _newLevel = c._newLevel;
    }
}
