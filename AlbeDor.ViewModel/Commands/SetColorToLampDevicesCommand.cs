/*
 * Opens the color dialog for the selected lamps and adjusts it to the color modes those lamps
 * support. Execute stops scenario playback and pools the distinct color descriptors of every
 * selected lamp. From these it derives two flags that decide which sections of the dialog are
 * visible. The dialog always starts from white.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Entities.Drawable;
using System.Linq;
using AlbeDor.Model.LT;

namespace AlbeDor.ViewModel.Commands
{
    public class SetColorToLampDevicesCommand : CustomCommand
    {
        private readonly ISelection _selection;
        private readonly IInteractionService _interactionService;
        private readonly IAddressingManager _addressingManager;

        private readonly IScenarioPlayer _scenarioPlayer;

        public SetColorToLampDevicesCommand(ISelection selection, IInteractionService interactionService, IScenarioPlayer scenarioPlayer, IAddressingManager addressingManager)
        {
            _scenarioPlayer = scenarioPlayer;
            _interactionService = interactionService;
            _selection = selection;
            _addressingManager = addressingManager;
            Predicate = _ => CanExecute();
        }

        public override void Execute(object parameter)
        {
            _scenarioPlayer.Stop(true);
            var availableColors = _selection.Lamps.SelectMany(x => x.LampDescriptor.Colors).Distinct().ToList();
            // The RGB section shows if any lamp offers RGB, RGBW or RGBWW. For example, one RGBW
            // lamp plus one tunable-white lamp turns on both sections.
            bool isRGBVisible = availableColors.Any(x => x.ColorCode == ColorCodes.RGB || x.ColorCode == ColorCodes.RGBW || x.ColorCode == ColorCodes.RGBWW);
            bool isTunableWhiteVisible = availableColors.Any(x => x.ColorCode == ColorCodes.TunableWhite);
            _interactionService.ShowSetColorToLampDevicesDialog(CompositeColor.WhiteColor, isRGBVisible, isTunableWhiteVisible, _addressingManager);
        }

        private bool CanExecute()
        {
            // Enabled only when the selection holds at least one lamp, so the color pool above is
            // built from a non-empty set of lamps.
            return _selection.Lamps.Count > 0;
        }
    }
}
