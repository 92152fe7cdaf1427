/*
 * Saves ISaveLoad items to a file, optionally zipped, and loads them back with an error flag.
 */
using System.Collections.Generic;

namespace AlbeDor.CommonEntities.Interfaces;

public interface IVersionControlManagerEx
{
    void ConvertToVCAndSave(IEnumerable<ISaveLoad> lst, string projectPath, string filePath, bool zipFile);

    List<ISaveLoad> LoadAndConvertFromVC(string filePath, bool isZipFile, out bool withErrors);
}
