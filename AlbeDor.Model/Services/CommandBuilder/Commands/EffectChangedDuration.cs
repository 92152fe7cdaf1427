/*
 * Records a change of an effect's TotalTicks for undo, and merges consecutive changes to the
 * effect with the same Id. The old value is read from the effect when the command is built.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using NLog;
using System;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class EffectChangedDuration : IAppCommand, IGroupable
{
	private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
	private readonly Effect _effect;
	private readonly long _oldDuration;
	private long _newDuration;

	public bool CommandChangesProject => true;

	public string DisplayName { get; set; }

	public EffectChangedDuration(Effect effect, long newDuration)
	{
		// Durations must be whole multiples of 100: 300 passes, while 250 leaves 50 and is logged
		// and thrown before any field is set.
		if(newDuration % 100 > 0)
		{ 
			var ex = new Exception("History, ChangeTrack: 'newDuration % 100 > 0'");
			_logger.Error(ex);
            throw ex;
        }
			

		DisplayName = Resources.Cmd_ChangeEffectDuration;
		this._effect = effect;
		this._newDuration = newDuration;
		this._oldDuration = effect.TotalTicks;
	}

	public void Execute()
	{
		_effect.TotalTicks = _newDuration;
	}

	public void Undo()
	{
		_effect.TotalTicks = _oldDuration;
	}

	public bool CanGroupWithPrevious(IAppCommand command)
	{
		return command is EffectChangedDuration comd
				&& comd._effect.Id == _effect.Id;
	}

	public void GroupWithPrevious(IAppCommand command)
	{
		// Only the new duration is taken from the other command; this command's old duration
		// stays.
		var prev = command as EffectChangedDuration;
		_newDuration = prev._newDuration;
	}
}
