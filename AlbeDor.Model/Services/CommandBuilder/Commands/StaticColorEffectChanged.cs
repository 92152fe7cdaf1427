/*
 * Changes a static color effect's background color as one undoable step. The color at construction
 * is stored for Undo, and the command notes whether the new color differs from it.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using AlbeDor.CommonEntities.Color;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
	public class StaticColorEffectChanged : IAppCommand, IGroupable
	{
		private readonly StaticColor _effect;

		private readonly CompositeColor _oldBackgroundColor;
		private CompositeColor _newBackgroundColor;

		public StaticColorEffectChanged(StaticColor effect, CompositeColor backgroundColor)
		{
			this.DisplayName = string.Format(Resources.Cmd_ChangeStaticEffect, effect.Name);
			_effect = effect;
			_oldBackgroundColor = effect.BackgroundColor;
			_newBackgroundColor = backgroundColor;
			// IsCorrect is false when CompositeColor's != operator finds the requested color equal
			// to the current one.
			IsCorrect = _oldBackgroundColor != _newBackgroundColor;
		}

		public bool CommandChangesProject => true;

		public string DisplayName { get; set; }

		public bool IsCorrect { get; }

		public void Execute()
		{
			_effect.BackgroundColor = _newBackgroundColor;
		}

		public void Undo()
		{
			_effect.BackgroundColor = _oldBackgroundColor;
		}

		public bool CanGroupWithPrevious(IAppCommand command)
		{
			// Returns false for every command, including another command of this type.
			return false;
		}

		public void GroupWithPrevious(IAppCommand command)
		{
			// When the passed command is of this type, its target color is taken; any other
			// command is ignored.
			if(command is StaticColorEffectChanged otherCommand)
				_newBackgroundColor = otherCommand._newBackgroundColor;
		}
	}
}
