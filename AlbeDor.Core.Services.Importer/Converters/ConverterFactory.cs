/*
 * Maps a file extension, with its dot and ignoring case, to a new converter instance: DXF, or
 * Assimp for the model formats listed; any other extension yields null.
 */
namespace AlbeDor.Core.Services.Importer.Converters
{
    public class ConverterFactory : IConverterFactory
    {
        public IConverter GetConverter(string fileExtension)
        {
            switch (fileExtension.ToLower())
            {
                case ".dxf":
                    return  new DXFConverter();
                case ".fbx":
                case ".3ds":
                case ".obj":
                case ".ifc":
                case ".glb":
                case ".gltf":
                    return new AssimpConverter();
                default:
                    return null;
            }
        }
    }
}
