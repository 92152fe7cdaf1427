/*
 * Contract for importers that turn a model file, or a stream plus its extension, into LCModelData;
 * settings are optional.
 */
using AlbeDor.CommonEntities.Cache;
using System.IO;
using AlbeDor.CommonEntities.Settings;

namespace AlbeDor.Core.Services.Importer.Converters
{
    public interface IConverter
    {
        LCModelData ImportFile(string fileName, ConverterSettings converterSettings = null);
        LCModelData ImportStream(Stream stream, string ext, ConverterSettings converterSettings = null);
    }
}
