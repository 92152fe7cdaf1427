/*
 * Records an undoable edit of a Flash effect: rise and fade time, repeat count, random color flag,
 * composite color and background color. The constructor saves the effect's current values, takes
 * the arguments as targets and flags every property whose value differs. IsCorrect is true only if
 * some flag is set. Execute and Undo each write all six properties to the same effect. Only edits
 * to rise time or fade time may be grouped with an earlier command on that effect.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    // Команда об изменении объекта "FlashEffect"
    public class FlashEffectChanged : IAppCommand, IGroupable
    {
        public string DisplayName { get; set; }

        // Команда изменяет проект
        public bool CommandChangesProject => true;

        // Команда является корректной
        public bool IsCorrect { get; }

        /// <summary>
        /// The effect written by Execute and Undo; its Id is compared when grouping.
        /// </summary>
        private readonly Flash _effect;

        /// <summary>
        /// Target values stay writable so GroupWithPrevious can replace them, while the saved
        /// values never change after construction.
        /// </summary>
        private long _newRiseTime;
        private readonly long _oldRiseTime;

        private long _newFadeTime;
        private readonly long _oldFadeTime;

        private int _newRepeat;
        private readonly int _oldRepeat;

        private bool _newIsRandomColor;
        private readonly bool _oldIsRandomColor;

        private CompositeColor _newCompColor;
        private readonly CompositeColor _oldCompColor;

        private CompositeColor _newBackgroundColor;
        private readonly CompositeColor _oldBackgroundColor;

        private readonly bool _changedRiseTime;
        private readonly bool _changedFadeTime;
        private readonly bool _changedRepeat;
        private readonly bool _changedIsRandomColor;
        private readonly bool _changedCompColor;
        private readonly bool _changedBackgroundColor;

        public FlashEffectChanged(Flash effect, long riseTime, long fadeTime, int repeat,  bool isRandomColor, CompositeColor compColor, CompositeColor backgroundColor)
        {
            DisplayName = string.Format(Resources.Cmd_ChangeFlashEffect, effect.Name);

            _effect = effect;

            _oldRiseTime = effect.RiseTime;
            _newRiseTime = riseTime;

            _oldFadeTime = effect.FadeTime;
            _newFadeTime = fadeTime;

            _oldRepeat = effect.Repeat;
            _newRepeat = repeat;

            _oldIsRandomColor = effect.IsRandomColor;
            _newIsRandomColor = isRandomColor;

            // The saved colors are kept as the effect returns them, with no copy made here.
            _oldCompColor = effect.CompColor;
            _newCompColor = compColor;

            _oldBackgroundColor = effect.BackgroundColor;
            _newBackgroundColor = backgroundColor;

            _changedRiseTime = _oldRiseTime != _newRiseTime;
            _changedFadeTime = _newFadeTime != _oldFadeTime;
            _changedRepeat = _oldRepeat != _newRepeat;
            _changedIsRandomColor = _oldIsRandomColor != _newIsRandomColor;
            // Color changes are judged by CompositeColor's != operator, the same way as the
            // numeric fields.
            _changedCompColor = _newCompColor != _oldCompColor;
            _changedBackgroundColor = _oldBackgroundColor != _newBackgroundColor;

            // Example: fade time 500 to 800 with the rest unchanged sets only _changedFadeTime, so
            // IsCorrect is true.
            IsCorrect = _changedBackgroundColor || _changedCompColor || _changedFadeTime || _changedRiseTime || _changedRepeat || _changedIsRandomColor;
        }

        public void Execute()
        {
            _effect.RiseTime = _newRiseTime;
            _effect.FadeTime  = _newFadeTime;
            _effect.Repeat = _newRepeat;
            _effect.IsRandomColor = _newIsRandomColor;
            _effect.CompColor = _newCompColor;
            _effect.BackgroundColor = _newBackgroundColor;
        }
        public void Undo()
        {
            _effect.RiseTime = _oldRiseTime;
            _effect.FadeTime = _oldFadeTime;
            _effect.Repeat = _oldRepeat;
            _effect.IsRandomColor = _oldIsRandomColor;
            _effect.CompColor = _oldCompColor;
            _effect.BackgroundColor = _oldBackgroundColor;
        }

        /// <summary>
        /// Grouping needs a FlashEffectChanged on the effect with the same Id where both commands
        /// changed rise time or both changed fade time. Edits to repeat, random color or colors
        /// never group.
        /// </summary>
        public bool CanGroupWithPrevious(IAppCommand command)
        {
            var command2 = command as FlashEffectChanged;

            return command2 != null
                && command2._effect.Id == _effect.Id
                && (_changedRiseTime && command2._changedRiseTime
                || _changedFadeTime && command2._changedFadeTime);
        }

        /// <summary>
        /// Copies the other command's six target values over this command's targets and keeps this
        /// command's saved values, so Undo still returns to the state read in the constructor. A
        /// command of another type fails the cast and leaves this one untouched.
        /// </summary>
        public void GroupWithPrevious(IAppCommand command)
        {
            var command2 = command as FlashEffectChanged;

            if (command2 != null)
            {
                _newRiseTime = command2._newRiseTime;
                _newFadeTime = command2._newFadeTime;
                _newRepeat = command2._newRepeat;
                _newIsRandomColor = command2._newIsRandomColor;
                _newCompColor = command2._newCompColor;
                _newBackgroundColor = command2._newBackgroundColor;
            }
        }
    }
}
