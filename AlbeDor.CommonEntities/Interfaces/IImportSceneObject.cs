/*
 * A tool that loads model data from a file path, optionally with converter settings, or from a
 * stream plus an extension.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Settings;
using System.IO;

namespace AlbeDor.CommonEntities.Interfaces;

public interface IImportSceneObject : ITool
{
    LCModelData ImportFile(string fileName, ConverterSettings converterSettings = null);

    LCModelData ImportStream(Stream stream, string ext);
}
