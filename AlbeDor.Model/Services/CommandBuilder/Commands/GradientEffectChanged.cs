/*
 * Records an undoable edit of a Gradient effect covering fill style, direction, rotation, angle,
 * random angle flag, color palette, speed and scale. The constructor saves the effect's current
 * values, takes the arguments as targets and flags each property that differs. It uses an ordered
 * sequence comparison for the palette and LCMath.NearEqual for the float scale, and IsCorrect
 * needs at least one flag. Execute and Undo each write all eight properties to the same effect. A
 * later command on the same effect can take over another one's targets when both changed the angle
 * or both changed the scale.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;
using System;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    // Команда об изменении объекта "GradientEffect"
    public class GradientEffectChanged : IAppCommand, IGroupable
    {
        public string DisplayName { get; set; }

        // Команда изменяет проект
        public bool CommandChangesProject => true;

        // Команда является корректной
        public bool IsCorrect { get; }

        /// <summary>
        /// The target of every write in Execute and Undo; its Id decides grouping.
        /// </summary>
        private readonly Gradient _effect;

        /// <summary>
        /// Targets are writable because GroupWithPrevious overwrites them, while the saved values
        /// are fixed in the constructor.
        /// </summary>
        private FillStyles _newFillStyle;
        private readonly FillStyles _oldFillStyle;

        private InOutDirection _newDirection;
        private readonly InOutDirection _oldDirection;

        private Rotation _newRotation;
        private readonly Rotation _oldRotation;

        private List<CompositeColor> _newColorStack;
        private readonly List<CompositeColor> _oldColorStack;

        private int _newAngle;
        private readonly int _oldAngle;

        private bool _newIsRandomAngle;
        private readonly bool _oldIsRandomAngle;

        private int _newSpeed;
        private readonly int _oldSpeed;

        private float _newScale;
        private readonly float _oldScale;

        /// <summary>
        /// Set once in the constructor and left as they are by GroupWithPrevious.
        /// </summary>
        private readonly bool _changedFillStyle;
        private readonly bool _changedDirection;
        private readonly bool _changedRotation;
        private readonly bool _changedColorStack;
        private readonly bool _changedAngle;
        private readonly bool _changedIsRandomAngle;
        private readonly bool _changedSpeed;
        private readonly bool _changedScale;

        public GradientEffectChanged(Gradient effect, FillStyles fillStyle,
            InOutDirection direction, Rotation rotation,
            int angle, bool isRandomAngle, List<CompositeColor> colorStack, int speed, float scale)
        {
            DisplayName = string.Format(Resources.Cmd_ChangeGradientEffect, effect.Name);

            _effect = effect;

            _oldFillStyle = effect.FillStyle;
            _newFillStyle = fillStyle;

            _oldDirection = effect.Direction;
            _newDirection = direction;

            _oldRotation = effect.Rotation;
            _newRotation = rotation;

            _oldAngle = effect.Angle;
            _newAngle = angle;

            _oldIsRandomAngle = effect.IsRandomAngle;
            _newIsRandomAngle = isRandomAngle;

            _oldSpeed  = effect.Speed;
            _newSpeed = speed; 

            _oldScale = effect.Scale;
            _newScale = scale;

            _changedFillStyle = _oldFillStyle != _newFillStyle;
            _changedDirection = _newDirection != _oldDirection;
            _changedRotation = _oldRotation != _newRotation;
            _changedAngle = _oldAngle != _newAngle;
            _changedIsRandomAngle = _oldIsRandomAngle != _newIsRandomAngle;

            // The saved palette is a new List filled from ColorsPalette. Adding, removing or
            // reordering items in the effect's own list later does not alter the undo state, but
            // the items themselves are shared. The target list is kept as passed in.
            _oldColorStack = new List<CompositeColor>(effect.ColorsPalette);
            _newColorStack = colorStack;
            // SequenceEqual compares the lists item by item in order, so the same colors in
            // another order count as a change.
            _changedColorStack = !_newColorStack.SequenceEqual(_oldColorStack);

            _changedSpeed = _newSpeed != _oldSpeed;
            // Scale is compared with LCMath.NearEqual instead of exact float equality.
            _changedScale = !LCMath.NearEqual(_newScale, _oldScale);

            // Example: angle 45 to 90 with all else unchanged sets only _changedAngle, so
            // IsCorrect is true; a palette that is only reordered also gives true.
            IsCorrect = _changedAngle || _changedIsRandomAngle || _changedSpeed|| _changedScale || 
                _changedFillStyle || _changedDirection || _changedRotation || _changedColorStack;
        }

        public void Execute()
        {
            _effect.FillStyle  = _newFillStyle;
            _effect.Direction = _newDirection;
            _effect.Rotation  = _newRotation;
            _effect.Angle = _newAngle;
            _effect.IsRandomAngle = _newIsRandomAngle;
            _effect.Speed = _newSpeed;
            // The palette is assigned from the stored target list.
            _effect.ColorsPalette = _newColorStack;
            _effect.Scale = _newScale;
        }

        public void Undo()
        {
            _effect.FillStyle = _oldFillStyle;
            _effect.Direction = _oldDirection;
            _effect.Rotation = _oldRotation;
            _effect.Angle = _oldAngle;
            _effect.IsRandomAngle = _oldIsRandomAngle;
            _effect.Speed = _oldSpeed;
            // Restores the list built in the constructor, not the list object the effect held
            // before.
            _effect.ColorsPalette = _oldColorStack;
            _effect.Scale = _oldScale;
        }

        /// <summary>
        /// Grouping needs a GradientEffectChanged on the effect with the same Id where both
        /// commands changed the angle or both changed the scale. Edits to any other property never
        /// group.
        /// </summary>
        public bool CanGroupWithPrevious(IAppCommand command)
        {
            var command2 = command as GradientEffectChanged;

            return command2 != null
                && command2._effect.Id == _effect.Id
                && (_changedAngle && command2._changedAngle
                 || _changedScale && command2._changedScale);
        }

        /// <summary>
        /// Takes every target value of the other command and keeps this command's saved values for
        /// Undo. A command of another type is ignored.
        /// </summary>
        public void GroupWithPrevious(IAppCommand command)
        {
            var command2 = command as GradientEffectChanged;

            if (command2 != null)
            {
                _newFillStyle = command2._newFillStyle;
                _newDirection = command2._newDirection;
                _newRotation = command2._newRotation;
                _newColorStack = command2._newColorStack;
                _newAngle = command2._newAngle;
                _newIsRandomAngle = command2._newIsRandomAngle;
                _newSpeed = command2._newSpeed;
                _newScale = command2._newScale;
            }
        }
    }
}
