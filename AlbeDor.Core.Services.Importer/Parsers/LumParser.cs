using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using AlbeDor.CommonEntities.Drawable;


namespace AlbeDor.Core.Services.Importer.Parsers
{
    public abstract class LumParser
    {
        /// <summary>
        /// One per parser instance, so its setters act on that instance; a key added first wins,
        /// later duplicates are ignored.
        /// </summary>
        private readonly Dictionary<string, Action<LumDescriptor, string>> ParserDict = new Dictionary<string, Action<LumDescriptor, string>>(); //Всем парсерам нужен этот словарь одинакового типа, поэтому содержится тут
        public abstract LumDescriptor Load(string[] lines);
        internal abstract Dictionary<string, Action<LumDescriptor, string>> AddDictionary();

        /// <summary>
        /// Set inside Load, so it is empty until Load has run.
        /// </summary>
        public string ParserName { get; set; } //Задаётся в конкретном парсере, для выбора правильного в дальнейшем


        protected void InitDictionary()
        {
            var result = AddDictionary();

            if (result == null)
            {
                return;
            }

            // Filtering duplicates keeps Add from throwing when two parsers define the same key.
            var resultList = result.Where(newEntry => !ParserDict.ContainsKey(newEntry.Key));

            foreach (var newEntry in resultList)
            {
                ParserDict.Add(newEntry.Key, newEntry.Value);
            }
        }

        protected void ParseMeta(string name, string toParse, ref LumDescriptor ld)
        {
            // Empty values and unknown names are skipped, so those fields keep their defaults.
            if (string.IsNullOrEmpty(toParse) || !ParserDict.TryGetValue(name, out var parser))
            {
                return;
            }

            parser?.Invoke(ld, toParse);
        }

        protected static bool IsValidExtension(string pathToFile, string[] extensions)
        {
            // Lowercased so ".LDT" matches ".ldt"; a path without an extension yields no match.
            string extension = Path.GetExtension(pathToFile)?.ToLower();
            return extensions.Any(ext => extension == ext);
        }
    }
}
