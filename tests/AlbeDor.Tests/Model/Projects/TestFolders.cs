using System.Reflection;
using System.Runtime.CompilerServices;
using AlbeDor.Model.Services.ProjectManager;

namespace AlbeDor.Tests.Model.Projects;

/// <summary>
/// The program's own folders (LCFileManager) are fixed the first time they are read; this runs
/// before any test, so they go to a temporary folder.
/// </summary>
internal static class TestFolders
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "AlbeDor.Tests.Model", Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void UseTemporaryUserFolder()
    {
        if (Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") == null)
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
        }
    }

    public static string NewFolder()
    {
        var folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}

/// <summary>
/// A service the model asks for but the test does not use, answering each call with the first
/// given value of the asked type, an empty collection where a collection is asked, and defaults
/// otherwise; as the project manager it records whether the project was marked changed. (The real
/// ProjectManager and logical tree need the scene manager, whose engine needs a Direct3D 11 device.)
/// </summary>
public class ServiceDouble : DispatchProxy
{
    private object[] _answers = [];

    public bool IsProjectChanged { get; private set; }

    public static T Create<T>(params object[] answers)
    {
        var service = DispatchProxy.Create<T, ServiceDouble>();
        ((ServiceDouble)(object)service!)._answers = answers;
        return service;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        if (targetMethod!.Name == "set_IsProjectChanged")
        {
            IsProjectChanged = (bool)args![0]!;
        }
        var type = targetMethod.ReturnType;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IReadOnlyCollection<>))
        {
            return Array.CreateInstance(type.GetGenericArguments()[0], 0);
        }
        return _answers.FirstOrDefault(type.IsInstanceOfType)
            ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
    }
}
