/*
 * Changes the flux of an LCCustomDirectViewLamp as an undoable command and captures the lamp's
 * flux at construction for Undo. Any two such commands on the same lamp Id can merge. The merged
 * command keeps its own old flux and takes the other's new one, so repeated flux edits undo back
 * to this command's starting flux.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class ChangeCustomLampFlux : IAppCommand, IGroupable
    {
        private readonly LCCustomDirectViewLamp _lamp;
        private readonly float _oldFlux;

        private float _newFlux;

        public ChangeCustomLampFlux(LCCustomDirectViewLamp lamp, float newFlux)
        {
            DisplayName = Resources.Cmd_ChangeLuminous;
            _lamp = lamp;
            _newFlux = newFlux;
            _oldFlux = lamp.Flux;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }


        public void Execute()
        {
            _lamp.Flux = _newFlux;
        }

        public void Undo()
        {
            _lamp.Flux = _oldFlux;
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            return (command as ChangeCustomLampFlux) is { } cmd && cmd._lamp.Id == _lamp.Id;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            // The cast has no type check, so call this only after CanGroupWithPrevious has
            // returned true.
            var cmd = (ChangeCustomLampFlux)command;
            _newFlux = cmd._newFlux;
        }
    }
}
