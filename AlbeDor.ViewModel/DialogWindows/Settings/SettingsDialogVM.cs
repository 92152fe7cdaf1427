/*
 * Hosts the settings dialog by creating one view model per settings page and coordinating their
 * lifetime. Activate prepares the selection and transformation pages and subscribes to each
 * selection option, so any change there calls Notify on the selection. Deactivate saves the
 * application, rendering, render tool and game mode pages, plus the startup page when it is shown,
 * and removes those subscriptions. DoApprove also saves the streaming page and any Modbus and REST
 * pages through the settings service.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Hardware.Equipment.Settings;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Services;
using System.ComponentModel;
using System.Windows;

namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class SettingsDialogVM : BaseDialogViewModel
    {
        private readonly ISelection _selection;
        private ISettingsService _settingsService;

        public SettingsDialogVM(
            ISettingsService settingsService,
            IInteractionService interactionService,
            ISelection selection,
            bool isSfxMode = false,
            bool showStartupSettings = false)
        {
            _selection = selection;
            _settingsService = settingsService;
            IsSfxMode = isSfxMode;
            // The transformation, application and selection pages are all built on
            // SettingsType.Application, and the startup page receives the settings object for that
            // same type from GetSettings.
            TransformationSettings = new TransformationSettingsVM(SettingsType.Application, settingsService);
            RenderingSettingsProject = new BaseSettingsVM(SettingsType.RenderingSettings_Project, settingsService);
            Application = new ApplicationSettingsVM(SettingsType.Application, settingsService, interactionService);
            RenderToolSettings = new BaseSettingsVM(SettingsType.RenderTool, settingsService);
            SelectionSettings = new SelectionSettingsVM(SettingsType.Application, settingsService);
            GameModeSettings = new BaseSettingsVM(SettingsType.GameModeSettings, settingsService);
            // The as casts yield null if the service returns another type for these keys.
            StartupSettings =  new StartupSettingsVM(settingsService.GetSettings(SettingsType.Application) as ApplicationSettings);
            StreamingSettingsVm = new StreamingSettingsVM(settingsService.GetSettings(SettingsType.Hardware) as HardwareSettings);
            // Modbus and REST pages exist only when the application name contains "Control".
            // Otherwise they stay null, which DoApprove checks.
            if (IsLCControl)
            {
                ModbusSettingsVm = new ModbusSettingsVM(settingsService.GetSettings(SettingsType.Modbus) as ModbusSettings);
                RestSettings = new RESTSettingsControlVM(settingsService.GetSettings(SettingsType.REST) as RESTSettings);
            }
            // The startup page is shown, and saved in Deactivate, only when the caller asks for
            // it.
            StartupVisibility = showStartupSettings ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsSfxMode { get; }

        /// <summary>
        /// Opening tab index: 3 in SFX mode, otherwise 0.
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                if (!IsSfxMode)
                {
                    return 0;
                }
                return 3;
            }
        }

        public TransformationSettingsVM TransformationSettings { get; set; }
        public BaseSettingsVM RenderingSettingsProject { get; set; }
        public BaseSettingsVM RenderToolSettings { get; }
        public SelectionSettingsVM SelectionSettings { get; }

        public BaseSettingsVM GameModeSettings { get; }
        public ApplicationSettingsVM Application { get; }
        public StartupSettingsVM StartupSettings { get; }
        public StreamingSettingsVM StreamingSettingsVm { get; }
        public ModbusSettingsVM ModbusSettingsVm { get; }
        public RESTSettingsControlVM RestSettings { get; }
        public Visibility StartupVisibility { get; }

        /// <summary>
        /// Both checks are case-sensitive substring tests on the application name.
        /// </summary>
        public bool IsLCControl
        {
            get { return Helper.ApplicationName.Contains("Control"); }
        }

        public bool IsVisualizer
        {
            get { return Helper.ApplicationName.Contains("Visualizer"); }
        }

        public override void Deactivate()
        {
            Application.SaveSettings();
            RenderingSettingsProject.SaveSettings();
            RenderToolSettings.SaveSettings();
            GameModeSettings.SaveSettings();
            if (StartupVisibility == Visibility.Visible)
            {
                StartupSettings.SaveSettings();
            }

            SelectionSettings.Collection.ForEach(x => x.PropertyChanged -= SelectionSettingChanged);
        }

        public override void Activate()
        {
            // The selection page must be activated first: its Activate replaces Collection, and
            // the subscription below has to reach the new items.
            SelectionSettings.Activate();
            TransformationSettings.Activate();

            SelectionSettings.Collection.ForEach(x => x.PropertyChanged += SelectionSettingChanged);
        }

        private void SelectionSettingChanged(object sender, PropertyChangedEventArgs e)
        {
            _selection.Notify();
        }

        /// <summary>
        /// Each page's Save runs before the service saves that page's settings type, and pages left
        /// null are skipped.
        /// </summary>
        protected override void DoApprove()
        {
            base.DoApprove();
            if (StreamingSettingsVm != null)
            {
                StreamingSettingsVm.Save();
                _settingsService.Save(SettingsType.Hardware);
            }

            if (ModbusSettingsVm != null)
            {
                ModbusSettingsVm.Save();
                _settingsService.Save(SettingsType.Modbus);
            }
            if (RestSettings != null)
            {
                RestSettings.Save();
                _settingsService.Save(SettingsType.REST);
            }
        }
    }
}
