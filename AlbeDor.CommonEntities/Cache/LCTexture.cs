using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Text;

namespace AlbeDor.CommonEntities.Cache;

/// <summary>
/// Хранится :
/// <list type="bullet">
/// <item> имя файла,</item>
/// <item> путь к файлу,</item>
/// <item> id по хэшу полного пути к файлу (тоже самое, что полный путь).</item>
/// </list>
/// </summary>
public class LCTexture : ISaveLoad
{
    public LCTexture()
    { }

    /// <summary>
    /// The Id is the hash of the full path string. The hash is computed from the string's bytes, so
    /// computed Ids are the same between runs.
    /// </summary>
    public LCTexture(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            _fileName = string.Empty;
            _id = 0;
        }
        else
        {
            // If no file exists at the given string, it is kept both as the file name and as the
            // full path.
            if (File.Exists(fileName))
            {
                _fileName = Path.GetFileName(fileName);
                _fullPath = fileName;
            }
            else  // если файла нет, считаем, что нам указали путь (только путь без имени)
            {
                _fileName = fileName;
                _fullPath = fileName;
            }

            _id = BinaryPrimitives.ReadInt32LittleEndian(MD5.HashData(Encoding.UTF8.GetBytes(_fullPath)));
        }
    }

    [SaveLoad]
    private readonly int _id;
    public int Id => _id;

    [SaveLoad]
    private string _fileName;

    private string _fullPath;
    public string FullPath => _fullPath;

    private SamplingType _samplingType;

    /// <summary>
    /// The full path stays unset here, so HasData is false until SetFolderPathName is called.
    /// </summary>
    public LCTexture(int id, string fileName)
    {
        _id = id;
        _fileName = fileName;
    }

    public int GetId()
    {
        return _id;
    }

    public bool HasData()
    {
        return File.Exists(_fullPath);
    }

    public string GetFileName()
    {
        return _fileName;
    }

    public void SetFileName(string fileName)
    {
        _fileName = fileName;
    }

    public string GetFolderPathName()
    {
        return Path.GetDirectoryName(_fullPath);
    }

    public void SetFolderPathName(string folderPathName)
    {
        // The path is rebuilt from the folder and the current file name, but Id is not updated.
        _fullPath = Path.Combine(folderPathName, _fileName);
    }

    public SamplingType GetSamplingType() => _samplingType;

    public void SetSamplingType(SamplingType samplingType)
    {
        _samplingType = samplingType;
    }

    public void Save(string projectFolderPath)
    {
        return;
    }

    public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
    {
    }
}
