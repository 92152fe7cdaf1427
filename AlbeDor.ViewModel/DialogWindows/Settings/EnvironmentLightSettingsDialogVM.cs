/*
 * Dialog view model that holds one EnvironmentLightSettingsVM created for the light settings type
 * and passes the dialog's Activate and Deactivate calls straight to it.
 */
using System;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.ParamVM;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class EnvironmentLightSettingsDialogVM : BaseDialogViewModel
    {

        public EnvironmentLightSettingsVM Environment { get; set; }

        public EnvironmentLightSettingsDialogVM(ISettingsService settingsService, IInteractionService interactionService)
        {
            // The settings type is fixed here, and callers supply only the services.
            Environment = new EnvironmentLightSettingsVM(SettingsType.LightSettings, settingsService, interactionService);
        }

        public override void Deactivate()
        {
            Environment.Deactivate();
        }

        public override void Activate()
        {
            Environment.Activate();
        }
    }
}
