/*
 * Backs a settings dialog that edits streaming (hardware), Modbus and REST settings through three
 * child view models, each built over the settings object the service returns for its type. On
 * approval, each child's Save is called and then the service saves the matching settings type, one
 * type after another.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Hardware.Equipment.Settings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using SettingsTypes = AlbeDor.CommonEntities.Enums.SettingsType;
using AlbeDor.Model.Settings;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class ControlSettingsDialogVM : BaseDialogViewModel
    {
        private readonly ISettingsService _settingsService;

        public ControlSettingsDialogVM(ISettingsService settingsService, bool isModbusAndRemoteControlSettingsEnabled)
        {
            _settingsService = settingsService;
            IsModbusAndRemoteControlSettingsEnabled = isModbusAndRemoteControlSettingsEnabled;
            // The as casts give null when the service returns a different settings type for a key.
            StreamingSettingsVm = new StreamingSettingsVM(settingsService.GetSettings(SettingsTypes.Hardware) as HardwareSettings);
            ModbusSettingsVm = new ModbusSettingsVM(settingsService.GetSettings(SettingsTypes.Modbus) as ModbusSettings);
            RestSettings = new RESTSettingsControlVM(settingsService.GetSettings(SettingsTypes.REST) as RESTSettings);
        }

        public bool IsModbusAndRemoteControlSettingsEnabled { get; }

        public StreamingSettingsVM StreamingSettingsVm { get; }

        public ModbusSettingsVM ModbusSettingsVm { get; }
        public RESTSettingsControlVM RestSettings { get; }

        /// <summary>
        /// Each child's Save is called before the service saves the matching type, so the service
        /// saves after that child has written its edits; all three types are saved whatever
        /// IsModbusAndRemoteControlSettingsEnabled holds.
        /// </summary>
        protected override void DoApprove()
        {
            base.DoApprove();
            StreamingSettingsVm.Save();
            _settingsService.Save(SettingsTypes.Hardware);
            ModbusSettingsVm.Save();
            _settingsService.Save(SettingsTypes.Modbus);
            RestSettings.Save();
            _settingsService.Save(SettingsTypes.REST);

        }
    }
}
