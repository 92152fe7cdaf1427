/*
 * Backs a menu entry that hosts two settings view models, project rendering and game mode. Both
 * are loaded through the same settings service, and they are exposed with the command run when the
 * popup closes.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.MenuVM
{
    public class RtRenderingMenuItemTemplate : BaseButtonVM
    {
        public RtRenderingMenuItemTemplate(string caption, MainToolbarIcons icon, ISettingsService settingsService) : base(caption, icon)
        {
            RenderingSettingsProject = new BaseSettingsVM(SettingsType.RenderingSettings_Project, settingsService);
            GameModeSettings = new BaseSettingsVM(SettingsType.GameModeSettings, settingsService);

            // Closing the popup saves only the project rendering settings; game-mode settings are
            // not saved here.
            PopupClosed = new Command(() =>
            {
                RenderingSettingsProject.SaveSettings();
            });
        }

        public Command PopupClosed { get; }

        public BaseSettingsVM RenderingSettingsProject { get; set; }

        public BaseSettingsVM GameModeSettings { get; set; }
    }
}
