/*
 * Drop-down of environment light presets taken from the light settings, with a trailing entry that
 * opens the settings dialog. Preset list changes and selection changes from
 * EnvironmentLightSettings are copied into the combo, and a user pick goes back through ToPreset.
 * The _update flag separates the two directions. While the combo copies the last selected preset,
 * the flag is false, so that copy is not applied back as a new pick.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.Services;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace AlbeDor.ViewModel.MenuVM
{
    public class EnviromentPresetsComboVM : ComboBoxVM
    {
        private readonly EnvironmentLightSettings _environmentLightSettings;
        private readonly ISettingsService _settingsService;
        private readonly IInteractionService _interactionService;

        /// <summary>
        /// True means a SelectItem change comes from the user and should be acted on.
        /// </summary>
        private bool _update;

        public EnviromentPresetsComboVM(ISettingsService settingsService, IInteractionService interactionService) : base(Resources.EnviromentPresets, new List<object>(0))
        {
            _settingsService = settingsService;
            // The settings service must return EnvironmentLightSettings here, because the
            // subscriptions below dereference the cast result.
            _environmentLightSettings = settingsService.GetSettings(SettingsType.LightSettings) as EnvironmentLightSettings;
            _environmentLightSettings.PresetsMapChanged += OnPresetsMapChanged;
            _environmentLightSettings.SelectedPresetChanged += OnSelectedPresetChanged;
            _interactionService = interactionService;
            _update = true;

        }

        public override object SelectItem
        {
            get => base.SelectItem;
            set
            {
                if (_selectItem != value)
                {
                    // Only presets are stored as the selection. The dialog entry and null pass on
                    // without being stored, so the combo keeps showing the current preset.
                    if (value is BaseLightSettings)
                    {
                        _selectItem = value;
                        NotifyPropertyChanged(nameof(SelectItem));
                    }

                    OnSelectPresetChange(value);
                }
            }
        }

        private void OnSelectPresetChange(object selectedMenuItem)
        {
            if (_update)
            {
                if (selectedMenuItem is BaseLightSettings lightSettings)
                {
                    // Unsubscribing around ToPreset keeps the settings' own SelectedPresetChanged
                    // event from calling UpdateSelected back into this setter during the change.
                    _environmentLightSettings.SelectedPresetChanged -= OnSelectedPresetChanged;
                    _environmentLightSettings.ToPreset(lightSettings);
                    _environmentLightSettings.SelectedPresetChanged += OnSelectedPresetChanged;
                }
                else if (selectedMenuItem != null)
                {
                    // The only non-preset item in the list is the settings entry, so picking it
                    // opens the dialog.
                    var envEditVM = new EnvironmentLightSettingsDialogVM(_settingsService, _interactionService);
                    _interactionService.ShowDialog(envEditVM);
                }
            }
        }

        private void OnPresetsMapChanged(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The list is rebuilt as a new collection on the UI thread each time the preset
                // map changes.
                ItemsSource = new ObservableCollection<object>(_environmentLightSettings.PresetsMap);
                // An anonymous object with a Name property serves as the entry that opens the
                // dialog.
                var editParams = new { Name = Resources.OpenSettingsWindow };
                ItemsSource.Add(editParams);
                // Reselects the last preset after a rebuild, because the new collection replaces
                // the old one the selection came from.
                UpdateSelected();

            });
        }
        private void OnSelectedPresetChanged(object sender, EventArgs e)
        {
            // Unlike the map handler, this one is not dispatched, so it runs on whichever thread
            // raises the event.
            UpdateSelected();
        }

        private void UpdateSelected()
        {
            _update = false;
            SelectItem = _environmentLightSettings.GetLastSelected();
            _update = true;
        }
    }
}
