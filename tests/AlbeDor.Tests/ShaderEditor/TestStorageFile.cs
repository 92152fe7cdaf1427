using System.Reflection;
using Avalonia.Platform.Storage;

namespace AlbeDor.Tests.ShaderEditor;

/// <summary>
/// What a file picker answers: a local file known by its path. Avalonia's reference assemblies keep
/// IStorageFile from being implemented in code, so it is made at run time; only Path, Name and
/// Dispose are answered.
/// </summary>
public class TestStorageFile : DispatchProxy
{
    private string _path = string.Empty;

    public static IStorageFile Create(string path)
    {
        var file = DispatchProxy.Create<IStorageFile, TestStorageFile>();
        ((TestStorageFile)(object)file)._path = path;
        return file;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => targetMethod?.Name switch
    {
        "get_Path" => new Uri(_path),
        "get_Name" => Path.GetFileName(_path),
        "Dispose" => null,
        _ => throw new NotSupportedException(targetMethod?.Name),
    };
}
