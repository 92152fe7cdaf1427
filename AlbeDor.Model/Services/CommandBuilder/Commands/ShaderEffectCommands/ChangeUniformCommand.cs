/*
 * Sets one named uniform on a shader effect with undo support, and lets consecutive edits of the
 * same uniform on the same effect merge into one undo step. The value before the change is read
 * once at construction. GroupWithPrevious copies the other command's target value into this one
 * while keeping this command's captured previous value for Undo.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands.ShaderEffectCommands
{
    public class ChangeUniformCommand : IAppCommand, IGroupable
    {
        private readonly ShaderEffect _effect;
        private readonly string _previousUniformValue;
        private string _nextUniformValue;

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public string UniformName { get; private set; }

        public bool IsCorrect { get; }

        public ChangeUniformCommand(ShaderEffect effect, string uniformName, string uniformValue)
        {
            DisplayName = string.Format(Resources.Cmd_SetUniformValue, uniformName, effect.Name);
            _effect = effect;
            UniformName = uniformName;
            _nextUniformValue = uniformValue;
            // If Uniforms is null or has no uniform with this name, the value Undo restores is an
            // empty string.
            _previousUniformValue = effect.Uniforms?.FirstOrDefault(x => x.Name == uniformName)?.Value ?? string.Empty;
            // False when the new value equals the current one, for example setting "0.5" over
            // "0.5".
            IsCorrect = !uniformValue.Equals(_previousUniformValue);
        }

        public void Execute()
        {
            _effect.SetUniform(UniformName, _nextUniformValue);
        }

        public void Undo()
        {
            _effect.SetUniform(UniformName, _previousUniformValue);
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            return command is ChangeUniformCommand changeUniformCommand
                && changeUniformCommand._effect.Id == _effect.Id && changeUniformCommand.UniformName.Equals(UniformName);
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            if (command is ChangeUniformCommand changeUniformCommand)
            {
                this._nextUniformValue = changeUniformCommand._nextUniformValue;
            }
        }
    }
}
