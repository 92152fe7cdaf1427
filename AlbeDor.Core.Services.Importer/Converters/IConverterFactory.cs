/*
 * Contract for choosing a model converter from a file extension.
 */
namespace AlbeDor.Core.Services.Importer.Converters
{
    public interface IConverterFactory
    {
        IConverter GetConverter(string fileExtension);
    }
}
