/*
 * Serves UI strings for one language at a time. SwitchLanguage loads that language's JSON table
 * from the assembly's assets and replaces the whole dictionary. It then signals an indexer change,
 * so every binding to a key reads again through the indexer.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Text.Json;
using Avalonia.Platform;
using Talneto.LocalizationService.Core.Interfaces;

namespace Talneto.LocalizationService.Core.Localization
{
    /// <summary>
    /// Reads one JSON dictionary per language from the assembly's assets:
    /// avares://{assemblyName}/Assets/Localization/{language}.json. A key missing from it reads as
    /// the key itself.
    /// </summary>
    public class Localizer : ILocalizer
    {
        private const string IndexerName = "Item";
        private const string IndexerArrayName = "Item[]";

        private readonly string _assemblyName;
        /// <summary>
        /// Empty until the first SwitchLanguage, so before then every key reads as itself. The
        /// dictionary is swapped whole and never edited in place.
        /// </summary>
        private ConcurrentDictionary<string, string> _strings = new();

        public Localizer(string assemblyName)
        {
            _assemblyName = assemblyName;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public string this[string key] => _strings.TryGetValue(key, out var value) ? value : key;

        public void SwitchLanguage(string language)
        {
            using var stream = AssetLoader.Open(new Uri($"avares://{_assemblyName}/Assets/Localization/{language}.json"));
            // A JSON null gives an empty table. If opening or parsing throws, the old table stays
            // and no change is raised.
            _strings = JsonSerializer.Deserialize(stream, LocalizerJsonContext.Default.ConcurrentDictionaryStringString)
                       ?? new ConcurrentDictionary<string, string>();

            // Raised only after the swap, so a binding that reads again sees the new table.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(IndexerName));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(IndexerArrayName));
        }
    }
}
