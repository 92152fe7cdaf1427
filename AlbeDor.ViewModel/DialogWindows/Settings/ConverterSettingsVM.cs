/*
 * Converter settings view model that requires the loaded object to be ConverterSettings and throws
 * ArgumentNullException otherwise. It re-raises the model's SettingChanged events to its own
 * subscribers.
 */
using System;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Settings;


namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class ConverterSettingsVM : BaseSettingsVM
    {
        /// <summary>
        /// Создается событие изменения настроек
        /// </summary>    
        public event EventHandler SettingChanged;

        public ConverterSettings Settings { get; }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public ConverterSettingsVM(SettingsType type, ISettingsService settingsService) : base(type, settingsService)
        {
            Settings = _settings as ConverterSettings;

            if (Settings == null)
            {
                throw new ArgumentNullException(nameof(Settings));
            }

            // The original sender is passed on, so handlers see the settings object rather than
            // this view model.
            Settings.SettingChanged += (sender, e) =>
            {
                SettingChanged?.Invoke(sender, e);
            };
        }
    }
}
