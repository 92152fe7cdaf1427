/*
 * Loads luminaire photometry files into LumDescriptor objects. The parser is chosen by extension,
 * and every result, including a failed null one, is cached by path under a single lock.
 */
using AlbeDor.Core.Services.Importer.Parsers;
using AlbeDor.CommonEntities.Drawable;
using AlbeDor.CommonEntities.Interfaces;
using NLog;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System;

namespace AlbeDor.Core.Services.Importer
{
    public class LuminariesConverter : ILuminaryConverter
    {
        public Type ToolType => typeof(ILuminaryConverter);
        /// <summary>
        /// Only the write lock is ever taken here. Cache lookups and file parsing are therefore
        /// serialized across threads, and Add cannot see a duplicate key.
        /// </summary>
        readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
        /// <summary>
        /// Keyed by the path exactly as passed, so differently spelled paths to the same file are
        /// parsed and cached separately.
        /// </summary>
        readonly Dictionary<string, LumDescriptor> _lumCache = new Dictionary<string, LumDescriptor>();
        public LumDescriptor ImportFile(string path)
        {
            _lock.EnterWriteLock();

            try
            {
                if (_lumCache.TryGetValue(path, out LumDescriptor lmd))
                    return lmd;

                // Lower-casing lets ".IES" match the lower-case extension lists, and a null
                // extension matches none.
                var fileExt = Path.GetExtension(path)?.ToLower();

                // These checks are independent, so if two parsers listed the same extension, the
                // later one's result would replace the earlier one.
                if (IESParser.ValidExtensions.Contains(fileExt))
                    lmd = Read(new IESParser(), path);

                if (LDTParser.ValidExtensions.Contains(fileExt))
                    lmd = Read(new LDTParser(), path);

                if (CIBSEParser.ValidExtensions.Contains(fileExt))
                    lmd = Read(new CIBSEParser(), path);

                //if we didn't found correct parser, then LumDescriptor will be null and assumed as incorrect file
                _lumCache.Add(path, lmd);
                return lmd;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        private static LumDescriptor Read(LumParser parser, string path)
        {
            var lines = File.ReadAllLines(path); //do not put it to Load to avoid read it twice, lines can be changed
            var desc = parser.Load(lines);

            if (desc == null)
            {
                Logger logger = LogManager.GetCurrentClassLogger();
                // ParserName is set by the parser's own Load, so it names the format that rejected
                // the file.
                logger.Warn("Unsuccessful attempt to open file {0} with {1} + parser", path, parser.ParserName);
            }
            else
            {
                desc.FileName = path;
                // GenerateTexture runs only on a successfully parsed descriptor and before it is
                // cached.
                desc.GenerateTexture();
            }

            return desc;
        }
    }
}
