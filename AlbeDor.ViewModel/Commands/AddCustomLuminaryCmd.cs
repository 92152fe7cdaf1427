/*
 * Opens the dialog for adding a custom luminary. The command parameter is passed on when it is a
 * string, and null is passed otherwise.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Commands
{
    public class AddCustomLuminaryCmd : CustomCommand
    {
        private readonly IInteractionService _interactionService;

        public AddCustomLuminaryCmd(IInteractionService interactionService)
        {
            _interactionService = interactionService;
        }
        public override void Execute(object parameter)
        {
            _interactionService.ShowAddCustomLuminaryDialog(parameter as string);
        }
    }
}
