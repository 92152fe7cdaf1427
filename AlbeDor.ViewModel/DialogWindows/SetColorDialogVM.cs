/*
 * Hosts a ColorPickerControlViewModel inside a dialog and turns the picker's OK and Cancel events
 * into the dialog's own OkCommand and CancelCommand. SelectedColor reads the picker's current
 * color each time it is accessed.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Services;
using System.Collections.Generic;


namespace AlbeDor.ViewModel.DialogWindows
{
    public class SetColorDialogVM : BaseDialogViewModel
    {
        public ColorPickerControlViewModel ColorPickerViewModel { get; }

        public SetColorDialogVM(CompositeColor compositeColor, List<LCLamp> lamps,
            bool displayWhiteComponent, bool displayAmberComponent, ISettingsService settingsService, IInteractionService interactionService)
        {
            ColorPickerViewModel = new ColorPickerControlViewModel(compositeColor, lamps,
                displayWhiteComponent, displayAmberComponent, settingsService, interactionService);
            ColorPickerViewModel.CancelClicked += ColorPickerViewModel_CancelClicked;
            ColorPickerViewModel.OkClicked += ColorPickerViewModel_OkClicked;
        }

        private void ColorPickerViewModel_OkClicked()
        {
            // Handlers are detached before the dialog command runs, so each handler acts at most
            // once.
            Unsubscribe();
            OkCommand.Execute();
        }

        private void ColorPickerViewModel_CancelClicked()
        {
            Unsubscribe();
            CancelCommand.Execute();
        }

        private void Unsubscribe()
        {
            // Calls the picker's own Unsubscribe and then removes both handlers, on the OK path
            // and the Cancel path alike.
            ColorPickerViewModel.Unsubscribe();
            ColorPickerViewModel.CancelClicked -= ColorPickerViewModel_CancelClicked;
            ColorPickerViewModel.OkClicked -= ColorPickerViewModel_OkClicked;
        }

        public CompositeColor SelectedColor => ColorPickerViewModel.SelectedColor;

    }
}
