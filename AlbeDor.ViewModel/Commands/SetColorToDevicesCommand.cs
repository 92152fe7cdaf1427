/*
 * Opens the dialog for setting a color on the address devices selected in the addressing manager.
 * The command is enabled only while at least one such device is selected.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.Model.Tools;
using AlbeDor.Model.LT;

namespace AlbeDor.ViewModel.Commands
{
    public class SetColorToDevicesCommand : CustomCommand
    {
        private readonly IInteractionService _interactionService;
        private readonly IAddressingManager _addressingManager;

        private readonly IScenarioPlayer _scenarioPlayer;

        public SetColorToDevicesCommand(IInteractionService interactionService, IAddressingManager addressingManager, IScenarioPlayer scenarioPlayer)
        {
            _scenarioPlayer = scenarioPlayer;
            _addressingManager = addressingManager;
            _interactionService = interactionService;
            Predicate = _ => CanExecute();
        }

        public override void Execute(object parameter)
        {
            // Scenario playback is stopped before the dialog is shown.
            _scenarioPlayer.Stop(true);
            // The dialog receives the addressing manager itself, not a list of its selected
            // devices.
            _interactionService.ShowSetColorToDevicesDialog(_addressingManager);
        }

        private bool CanExecute()
        {
            return _addressingManager.SelectedAddressDevices.Count > 0;
        }
    }
}
