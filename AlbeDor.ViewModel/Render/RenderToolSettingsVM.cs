/*
 * Settings view model for the render tool category: it registers with the base settings machinery
 * under SettingsType.RenderTool and exposes a save command bound to DoSave.
 */
using System;
using System.Windows.Input;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Render
{
    public class RenderToolSettingsVM : BaseSettingsVM
    {
        private ISettingsService _settingsService;
        private IInteractionService _interactionService;

        private string _workingDirectoryOldPath;

        public RenderToolSettingsVM(ISettingsService settingsService, IInteractionService interactionService) : base(SettingsType.RenderTool, settingsService)
        {
            // Both services are required, and a null one fails construction at once, although the
            // base constructor has already received settingsService before this check runs.
            _settingsService = settingsService?? throw new ArgumentNullException(nameof(settingsService));
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            _saveCommand = new Command(DoSave);
        }

        public ICommand SaveCommand => _saveCommand;
        
        private Command _saveCommand;

        private void DoSave()
        {
        }
    }
}
