/*
 * Holds one process-wide localizer. Initialize replaces it with a new Localizer for the assembly
 * and switches it to the requested language.
 */
using Talneto.LocalizationService.Core.Interfaces;

namespace Talneto.LocalizationService.Core.Localization
{
    public static class LocalizationManager
    {
        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        private static ILocalizer _localizer;
        public static ILocalizer Localizer => _localizer;

        public static void Initialize(string assemblyName, string lang = "en-US")
        {
            _localizer = new Localizer(assemblyName);
            Localizer.SwitchLanguage(lang);
        }

    }
}
