/*
 * Reads one key from the application's appSettings and reports success only for a non-blank value.
 */
using System;
using System.Configuration;
using NLog;

namespace AlbeDor.ViewModel.Utils
{
    public static class SettingsFromConfig
    {
        public static bool TryRead(string key, out string value)
        {
            value = null;
            try
            {
                var settings = ConfigurationManager.AppSettings;
                value = settings[key];
                // A missing key yields null and a result of false; a whitespace-only value is
                // still returned through value, but the result is false.
                return !string.IsNullOrWhiteSpace(value);
            }
            catch (Exception e)
            {
                // Configuration errors are logged and end in a false result.
                LogManager.GetCurrentClassLogger().Error(e);
            }

            return false;
        }
    }
}
