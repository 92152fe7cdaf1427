/*
 * Records an edit to a stars effect's filling, lifetime, modulation, color mixing, background and
 * color stack as one undoable step. The constructor reads the effect's current values as the undo
 * state, stores the requested values, and flags which settings differ. IsCorrect is true when at
 * least one setting differs. Execute and Undo each write all six properties, whether or not they
 * changed. Two commands on the same effect can merge when both change filling or both change
 * lifetime.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
	public class StarsEffectChanged : IAppCommand, IGroupable
	{
		private readonly Stars _effect;

		private readonly int _oldFiling;
		private readonly int _oldLifeTime;
		private readonly bool _oldModulation;
		private readonly bool _oldIsColorMix;
		private readonly CompositeColor _oldBackground;
		private readonly List<CompositeColor> _oldColorStack;

		private readonly bool _changedFiling;
		private readonly bool _changedLifeTime;
		private readonly bool _changedModulation;
		private readonly bool _changedIsColorMix;
		private readonly bool _changedColorStack;
		private readonly bool _changedBackground;

		private int _newFiling;
		private int _newLifeTime;
		private bool _newModulation;
		private bool _newIsColorMix;
		private CompositeColor _newBackground;
		private List<CompositeColor> _newColorStack;

		public StarsEffectChanged(Stars effect, int filing, int lifeTime, bool modulation, bool isColorMix, CompositeColor background, List<CompositeColor> colorStack)
		{
			this.DisplayName = string.Format(Resources.Cmd_ChangedStarsEffect, effect.Name);
			_effect = effect;
			_oldFiling = effect.Filling;
			_newFiling = filing;
			_oldLifeTime = effect.LifeTime;
			_newLifeTime = lifeTime;
			_oldModulation = effect.Modulation;
			_newModulation = modulation;
			_oldIsColorMix = effect.IsColorMix;
			_newIsColorMix = isColorMix;
			_oldBackground = effect.Background;
			_newBackground = background;
			// A new list is built so the undo snapshot keeps the colors that exist now; the
			// colorStack passed in is stored as the same list.
			_oldColorStack = new List<CompositeColor>(effect.ColorStack);
			_newColorStack = colorStack;
			// SequenceEqual compares element by element in order, so the same colors in a
			// different order count as a change.
			_changedColorStack = !_newColorStack.SequenceEqual(_oldColorStack);
			_changedFiling = _newFiling != _oldFiling;
			_changedLifeTime = _newLifeTime != _oldLifeTime;
			_changedModulation = _newModulation != _oldModulation;
			_changedIsColorMix = _newIsColorMix != _oldIsColorMix;
			_changedBackground = _newBackground != _oldBackground;
			// IsCorrect is false only when all six settings match the effect's current values.
			IsCorrect = (_changedFiling || _changedLifeTime || _changedModulation || _changedIsColorMix
						|| _changedBackground || _changedColorStack);
		}

		public bool CommandChangesProject => true;

		public string DisplayName { get; set; }

		public bool IsCorrect { get; }

		public void Execute()
		{
			_effect.Filling = _newFiling;
			_effect.LifeTime = _newLifeTime;
			_effect.Modulation = _newModulation;
			_effect.IsColorMix = _newIsColorMix;
			_effect.ColorStack = _newColorStack;
			_effect.Background = _newBackground;
		}

		public void Undo()
		{
			_effect.Filling = _oldFiling;
			_effect.LifeTime = _oldLifeTime;
			_effect.Modulation = _oldModulation;
			_effect.IsColorMix = _oldIsColorMix;
			_effect.ColorStack = _oldColorStack;
			_effect.Background = _oldBackground;
		}

		public bool CanGroupWithPrevious(IAppCommand command)
		{
			if (command is not StarsEffectChanged otherCommand || otherCommand._effect.Id != _effect.Id)
				return false;
			// Because && binds tighter than ||, this means both changed filling, or both changed
			// lifetime. For example, two filling edits on one effect merge, but a filling edit
			// followed by a modulation-only edit does not.
			return _changedFiling && otherCommand._changedFiling || (_changedLifeTime && otherCommand._changedLifeTime);
		}

		public void GroupWithPrevious(IAppCommand command)
		{
			var otherCommand = command as StarsEffectChanged;
			// Only the target values come from the passed command. The change flags and the undo
			// values stay as this command's constructor set them.
			_newFiling = otherCommand._newFiling;
			_newLifeTime = otherCommand._newLifeTime;
			_newModulation = otherCommand._newModulation;
			_newIsColorMix = otherCommand._newIsColorMix;
			_newBackground = otherCommand._newBackground;
			_newColorStack = otherCommand._newColorStack;
		}
	}
}
