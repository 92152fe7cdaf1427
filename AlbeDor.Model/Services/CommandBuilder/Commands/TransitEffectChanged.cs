/*
 * Records a change to a transit effect's repeat count, speed and color stack so it can be applied
 * and undone. The constructor snapshots current values as the old state, compares them with the
 * arguments and sets IsCorrect when at least one differs. Execute and Undo write all three fields.
 * CanGroupWithPrevious returns false for every command, so these changes are not offered for
 * merging.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class TransitEffectChanged : IAppCommand, IGroupable
{
   private readonly Transit _effect;
   private readonly List<CompositeColor> _oldColorStack;
   private readonly int _oldRepeat;
   private readonly int _oldSpeed;
   private readonly bool _changedColorStack;
   private readonly bool _changedSpeed;
   private readonly bool _changedRepeat;

   private List<CompositeColor> _newColorStack;
   private int _newRepeat;
   private int _newSpeed;

   public TransitEffectChanged(Transit effect, int repeat, int speed, List<CompositeColor> colorStack)
   {
      DisplayName = string.Format(Resources.Cmd_ChangeTransitEffect, effect.Name);

      _effect = effect;
      _oldSpeed = effect.Speed;
      _newSpeed = speed;
      _oldRepeat = effect.Repeat;
      _newRepeat = repeat;
      // The old stack is copied into a separate list, so later changes to the effect's own list do
      // not alter the undo snapshot; the new stack keeps the caller's list.
      _oldColorStack = new List<CompositeColor>(effect.ColorStack);
      _newColorStack = colorStack;

      // SequenceEqual compares elements in order, so the same colors reordered count as a change.
      _changedColorStack = !_newColorStack.SequenceEqual(_oldColorStack);
      _changedSpeed = _newSpeed != _oldSpeed;
      _changedRepeat = _oldRepeat != _newRepeat;
      IsCorrect = _changedColorStack || _changedSpeed || _changedRepeat;
   }

   #region IAppCommand

   public bool CommandChangesProject => true;

   public string DisplayName { get; set; }

   public bool IsCorrect { get; }

   public void Execute()
   {
      _effect.Speed = _newSpeed;
      _effect.ColorStack = _newColorStack;
      _effect.Repeat = _newRepeat;
   }

   public void Undo()
   {
      _effect.Repeat = _oldRepeat;
      _effect.Speed = _oldSpeed;
      _effect.ColorStack = _oldColorStack;
   }

   public bool CanGroupWithPrevious(IAppCommand command)
   {
      return false;
   }

   public void GroupWithPrevious(IAppCommand command)
   {
      var c = command as TransitEffectChanged;
      _newColorStack = c._newColorStack;
      _newRepeat = c._newRepeat;
      _newSpeed = c._newSpeed;
   }

   #endregion IAppCommand
}
