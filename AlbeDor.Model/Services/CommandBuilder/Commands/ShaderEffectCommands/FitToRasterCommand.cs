/*
 * Switches the FitToRaster flag of a shader effect with undo support, recording the flag's value
 * at construction as the state Undo restores.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands.ShaderEffectCommands
{
    public class FitToRasterCommand : IAppCommand
    {
        private readonly ShaderEffect _shaderEffect;
        private readonly bool _previousFitToRaster;
        private readonly bool _nextFitToRaster;

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public FitToRasterCommand(ShaderEffect shaderEffect, bool fitToRaster)
        {
            _shaderEffect = shaderEffect;
            DisplayName = string.Format(Resources.Cmd_ShaderFitToRaster, _shaderEffect.Name);
            // This is captured here rather than in Execute, so if the flag changes between
            // construction and Execute, Undo returns to the construction-time value, not the one
            // Execute overwrote.
            _previousFitToRaster = shaderEffect.FitToRaster;
            _nextFitToRaster = fitToRaster;
        }

        public void Execute()
        {
            _shaderEffect.FitToRaster = _nextFitToRaster;
        }

        public void Undo()
        {
            _shaderEffect.FitToRaster = _previousFitToRaster;
        }
    }
}
