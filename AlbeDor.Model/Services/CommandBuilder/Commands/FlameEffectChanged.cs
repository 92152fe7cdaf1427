/*
 * Records an undoable edit of a Flame effect's height, speed, stability, floating flag and color
 * stack. The constructor reads the effect's current values as the undo state and takes the
 * arguments as the target state. It sets one flag for each property that differs, and IsCorrect is
 * true when at least one flag is set. Execute writes every target value and Undo writes every
 * saved value, whether or not that property changed. A later edit of the same effect can take over
 * another command's target values through CanGroupWithPrevious followed by GroupWithPrevious.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using AlbeDor.Model.Utils.Collections;
using System;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    // Команда об изменении объекта "FlameEffect"
    public class FlameEffectChanged : IAppCommand, IGroupable
    {
        public string DisplayName { get; set; }

        // Команда изменяет проект
        public bool CommandChangesProject => true;

        // Команда является корректной
        public bool IsCorrect { get; }

        /// <summary>
        /// The edited effect: Execute and Undo both write to this same instance, and its Id decides
        /// grouping.
        /// </summary>
        private readonly Flame _effect;

        /// <summary>
        /// Target values are writable because GroupWithPrevious replaces them, while the saved
        /// values are fixed at construction.
        /// </summary>
        private int _newHeight;
        private readonly int _oldHeight;

        private int _newSpeed;
        private readonly int _oldSpeed;

        private int _newStability;
        private readonly int _oldStability;

        private bool _newFloating;
        private readonly bool _oldFloating;

        private CompositeColorList _newColorStack;
        private readonly CompositeColorList _oldColorStack;

        /// <summary>
        /// The flags are set once in the constructor and are not recomputed after grouping.
        /// </summary>
        private readonly bool _changedHeight;
        private readonly bool _changedSpeed;
        private readonly bool _changedStability;
        private readonly bool _changedFloating;
        private readonly bool _changedColorStack;

        public FlameEffectChanged( Flame effect, int height, int speed , int stability, bool floating, CompositeColorList colorStack)
        {
            DisplayName = string.Format(Resources.Cmd_ChangedFlameEffect, effect.Name);

            _effect = effect;

            _oldHeight = effect.Height;
            _newHeight = height;

            _oldSpeed = effect.Speed;
            _newSpeed = speed;

            _oldStability = effect.Stability;
            _newStability = stability;

            _oldFloating = effect.Floating;
            _newFloating = floating;

            // The saved stack is what Clone returns, not the effect's live ColorStack, while the
            // new stack is kept exactly as passed in.
            _oldColorStack = effect.ColorStack.Clone();
            _newColorStack = colorStack;

            _changedHeight = _newHeight != _oldHeight;
            _changedSpeed = _newSpeed != _oldSpeed;
            _changedStability = _newStability != _oldStability;
            _changedFloating = _newFloating != _oldFloating;
            // The color stacks are compared with Equals and the other properties with !=.
            _changedColorStack = !_newColorStack.Equals(_oldColorStack);

            // Example: height 10 to 12 with all else unchanged sets only _changedHeight, so
            // IsCorrect is true; passing every current value gives false.
            IsCorrect = _changedHeight || _changedSpeed || _changedColorStack || _changedStability || _changedFloating ;
        }

        public void Execute()
        {
            _effect.Height = _newHeight;
            _effect.Speed = _newSpeed;
            _effect.Stability = _newStability;
            _effect.Floating = _newFloating;
            _effect.ColorStack = _newColorStack;
        }
        public void Undo()
        {
            _effect.Height = _oldHeight;
            _effect.Speed = _oldSpeed;
            _effect.Stability= _oldStability;
            _effect.Floating  = _oldFloating;
            _effect.ColorStack = _oldColorStack;
        }

        /// <summary>
        /// Grouping needs a FlameEffectChanged on the effect with the same Id where both commands
        /// changed height, or both changed speed, or both changed stability. Floating and color
        /// stack edits alone never allow it.
        /// </summary>
        public bool CanGroupWithPrevious(IAppCommand command)
        {
            var command2 = command as FlameEffectChanged;

            return command2 != null
                && command2._effect.Id == _effect.Id
                && (_changedHeight && command2._changedHeight
                || _changedSpeed && command2._changedSpeed
                || _changedStability && command2._changedStability );
        }

        /// <summary>
        /// Replaces all five target values of this command with the other one's and keeps this
        /// command's saved values for Undo. The cast has no null check, so the other command must
        /// be a FlameEffectChanged, as CanGroupWithPrevious requires; any other type leaves
        /// command2 null and the first field access throws.
        /// </summary>
        public void GroupWithPrevious(IAppCommand command)
        {
            var command2 = command as FlameEffectChanged;

            _newHeight = command2._newHeight;
            _newSpeed = command2._newSpeed;
            _newStability = command2._newStability;
            _newFloating = command2._newFloating;
            _newColorStack = command2._newColorStack;
        }
    }
}
