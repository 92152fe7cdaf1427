/*
 * Picks a scene converter for the file extension through the injected factory and passes the file
 * or stream import on to it. An AssimpException or NullReferenceException raised during the import
 * is turned into a null result rather than passed to the caller.
 */
using Assimp;
using AlbeDor.Core.Services.Importer.Converters;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Settings;
using System;
using System.IO;

namespace AlbeDor.Core.Services.Importer
{
    public class GraphicConverter : IImportSceneObject
    {
        private readonly IConverterFactory _converterFactory;
        public GraphicConverter(IConverterFactory converterFactory)
        {
            _converterFactory = converterFactory ?? throw new ArgumentNullException(nameof(converterFactory));
        }
        public Type ToolType => typeof(IImportSceneObject);

        public LCModelData ImportFile(string fileName, ConverterSettings converterSettings = null)
        {
            try
            {
                // When the factory returns null for the extension, ?. skips the call and the
                // method returns null. A null result therefore covers both "no converter" and
                // "converter threw".
                return _converterFactory.GetConverter(Path.GetExtension(fileName))?.ImportFile(fileName, converterSettings);
            }
            catch(AssimpException)
            {
                return null;
            }
            catch(NullReferenceException)
            {
                return null;
            }
        }

        public LCModelData ImportStream(Stream stream, string ext)
        {
            try
            {
                // Behaves like ImportFile, except the caller supplies the extension and no
                // ConverterSettings are passed on.
                return _converterFactory.GetConverter(ext)?.ImportStream(stream, ext);
            }
            catch (AssimpException)
            {
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }
    }
}
