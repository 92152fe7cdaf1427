/*
 * Resets a shader effect's uniforms to their defaults and undoes that by writing back a
 * name-to-value snapshot taken at construction.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands.ShaderEffectCommands
{
    public class SetDefaultUniformValuesCommand : IAppCommand
    {
        private readonly ShaderEffect _effect;
        private readonly Dictionary<string, string> _previousUniformValues;

        public SetDefaultUniformValuesCommand(ShaderEffect effect)
        {
            _effect = effect;
            DisplayName = string.Format(Resources.Cmd_SetDefaultUniforms, effect.Name);
            // ToDictionary throws if two uniforms share a name. A null Uniforms list yields an
            // empty snapshot, so Undo then writes nothing back.
            _previousUniformValues = effect.Uniforms?.ToDictionary(key => key.Name, key => key.Value) ?? [];
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            _effect.SetDefaultUniforms();
        }

        public void Undo()
        {
            // Only uniforms present in the snapshot are written back.
            foreach (var uniformValue in _previousUniformValues)
            {
                _effect.SetUniform(uniformValue.Key, uniformValue.Value);
            }
        }
    }
}
